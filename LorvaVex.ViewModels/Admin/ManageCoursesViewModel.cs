/*
 * Holds the search filters for a course list (title text, start and end course IDs and MFTypeID)
 * plus user and option lists for the page. The attributes check each ID on its own, then Validate
 * compares the two IDs as integers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using LorvaVex.ViewModels.LearningPlan;
using LorvaVex.ViewModels.Home;

namespace LorvaVex.ViewModels.Admin
{
    [Serializable]
    public class ManageCoursesViewModel : IValidatableObject
    {
        public int? MFTypeID { get; set; }
        [MaxLength(100, ErrorMessage = "Course Title text is too long")]
        [RegularExpression("^[^`!$=+\\[\\]{}\\\\\"<>]+$", ErrorMessage = "Course Title cannot contain special characters")]
        public string CourseTitleSearch { get; set; }
        /// <summary>
        /// The attribute matches the entire value, so "12a" fails. Seven digits cap the value at
        /// 9999999, well within the int range that Convert.ToInt32 needs in Validate.
        /// </summary>
        [MaxLength(7, ErrorMessage = "Starting Course ID value is too long")]
        [RegularExpression("[0-9]+", ErrorMessage = "Starting Course ID can only contain a number")]
        public string StartCourseID { get; set; }
        [MaxLength(7, ErrorMessage = "Ending Course ID value is too long")]
        [RegularExpression("[0-9]+", ErrorMessage = "Ending Course ID can only contain a number")]
        public string EndCourseID { get; set; }

        public List<UserViewModel> UserList { get; set; }
        public List<ContinentViewModel> ContinentList { get; set; }
        public List<BrandViewModel> BrandList { get; set; }
        public List<LevelViewModel> LevelList { get; set; }
        public List<WorkareaViewModel> WorkareaList { get; set; }
        public List<FunctionViewModel> FunctionList { get; set; }

        //This is my cross field custom validation method for this view model
        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // Convert.ToInt32 turns null into 0, so an end ID with no start passes; a start with no
            // end is not compared.
            if (EndCourseID != null && Convert.ToInt32(EndCourseID) < Convert.ToInt32(StartCourseID))
            {
                // With StartCourseID "100" and EndCourseID "50", 50 < 100, so this error is
                // yielded. An end of "100" equals the start and passes.
                yield return new ValidationResult("Ending Course ID value must be larger than Starting Course ID");
            }
        }
    }
}
