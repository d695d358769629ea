/*
 * Holds a date range and MFTypeID filter plus option lists for a course count report. It also
 * defines CourseCountViewModel as one result row carrying a program count. Checks happen in two
 * steps: the attributes test each date field, then Validate compares the two dates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using LorvaVex.ViewModels.LearningPlan;
using LorvaVex.ViewModels.Home;

namespace LorvaVex.ViewModels.Admin
{
    [Serializable]
    public class CourseCountReportViewModel : IValidatableObject
    {
        public int? MFTypeID { get; set; }
        /// <summary>
        /// DateTime is a value type, so Required never sees null. An unset date stays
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
            // Only a strictly earlier end date fails, so the same day in both fields is accepted.
            // Time-of-day parts also take part in the comparison.
            if (EndDate < StartDate)
            {
                yield return new ValidationResult("The End Date must be after the Start Date");
            }
        }
    }

    [Serializable]
    public class CourseCountViewModel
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
        public int NumberOfPrograms { get; set; }
    }
}
