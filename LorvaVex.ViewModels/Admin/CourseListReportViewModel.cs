/*
 * Holds a date range and MFTypeID filter plus option lists for a course list report. It also
 * defines CourseListViewModel, one row per program title instead of a count. The attributes check
 * each date field, and Validate then rejects a reversed range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using LorvaVex.ViewModels.LearningPlan;
using LorvaVex.ViewModels.Home;

namespace LorvaVex.ViewModels.Admin
{
    [Serializable]
    public class CourseListReportViewModel : IValidatableObject
    {
        public int? MFTypeID { get; set; }
        /// <summary>
        /// Because DateTime cannot be null, Required cannot fail here. A missing date stays
        /// DateTime.MinValue.
        /// </summary>
        [DataType(DataType.Date)]
        [Required(ErrorMessage = "The report Start Date is required")]
        public DateTime StartDate { get; set; }
        [DataType(DataType.Date)]        
        [Required(ErrorMessage = "The report End Date is required")]
        public DateTime EndDate { get; set; }

        public List<UserViewModel> UserList { get; set; }
        public List<ContinentViewModel> ContinentList { get; set; }
        public List<BrandViewModel> BrandList { get; set; }
        public List<LevelViewModel> LevelList { get; set; }
        public List<WorkareaViewModel> WorkareaList { get; set; }
        public List<FunctionViewModel> FunctionList { get; set; }

        //This is my cross field custom validation method for this view model
        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // Equal dates pass and only an end before the start yields the error. Any time-of-day
            // part affects the result.
            if (EndDate < StartDate)
            {
                yield return new ValidationResult("The End Date must be after the Start Date");
            }
        }
    }

    [Serializable]
    public class CourseListViewModel
    {
        public string EID { get; set; }
        public string LocationType { get; set; }
        public string Continent { get; set; }
        public string Brand { get; set; }
        public string EmployeeLevel { get; set; }
        public string Workarea { get; set; }
        public string ManagementRole { get; set; }
        public string RoleFunctions { get; set; }
        public DateTime UserLogDate { get; set; }
        public string ProgramTitle { get; set; }
    }
}
