/*
 * Holds the filters for an associations report (a title search, a course ID range and MFTypeID)
 * with user and option lists. It also defines AssociationsViewModel, a flat row of text columns
 * for one program. Each filter field is checked on its own, and the class does not compare the
 * start and end IDs with each other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using LorvaVex.ViewModels.LearningPlan;
using LorvaVex.ViewModels.Home;

namespace LorvaVex.ViewModels.Admin
{
    [Serializable]
    public class AssociationsReportViewModel
    {
        public int? MFTypeID { get; set; }
        /// <summary>
        /// Rejects backticks, !, $, =, +, square brackets, braces, backslashes, double quotes and
        /// angle brackets. A null or empty value passes both attributes, so the search is optional.
        /// </summary>
        [MaxLength(100, ErrorMessage = "Course Title text is too long")]
        [RegularExpression("^[^`!$=+\\[\\]{}\\\\\"<>]+$", ErrorMessage = "Course Title cannot contain special characters")]
        public string CourseTitleSearch { get; set; }
        /// <summary>
        /// The attribute matches the whole value, so only digit strings pass. Seven digits at most
        /// keeps the number within int range.
        /// </summary>
        [MaxLength(7, ErrorMessage = "Course ID value is too long")]
        [RegularExpression("[0-9]+", ErrorMessage = "Course ID can only contain a number")]
        public string StartCourseID { get; set; }
        [MaxLength(7, ErrorMessage = "Course ID value is too long")]
        [RegularExpression("[0-9]+", ErrorMessage = "Course ID can only contain a number")]
        public string EndCourseID { get; set; }

        public List<UserViewModel> UserList { get; set; }
        public List<ContinentViewModel> ContinentList { get; set; }
        public List<BrandViewModel> BrandList { get; set; }
        public List<LevelViewModel> LevelList { get; set; }
        public List<WorkareaViewModel> WorkareaList { get; set; }
        public List<FunctionViewModel> FunctionList { get; set; }
    }

    [Serializable]
    public class AssociationsViewModel
    {
        public int ProgramID { get; set; }
        public string ProgramTitle { get; set; }
        public string LocationType { get; set; }
        public string Continent { get; set; }
        public string Brand { get; set; }
        public string EmployeeLevel { get; set; }
        public string Workarea { get; set; }
        public string ManagementRole { get; set; }
        public string RoleFunction { get; set; }
    }
}
