/*
 * Form model for creating or editing one program: title, details, link, location type, timing
 * values and archive flags, plus option lists a view can render for selection. Data annotations on
 * the three text fields drive validation, and none of the other fields are checked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using LorvaVex.ViewModels.LearningPlan;

namespace LorvaVex.ViewModels.Admin
{
    [Serializable]
    public class AddEditCourseViewModel
    {
        public int ProgramID { get; set; }
        /// <summary>
        /// The pattern needs one or more characters, none of them a backtick, plus sign, square
        /// bracket, brace, backslash or angle bracket. The attribute matches the whole value, so
        /// one such character anywhere fails.
        /// </summary>
        [Required(ErrorMessage = "Course Title is required")]
        [MaxLength(300, ErrorMessage = "Course Title text is too long")]
        [RegularExpression("^[^`+\\[\\]{}\\\\<>]+$", ErrorMessage = "Course Title cannot contain special characters")]
        public string ProgramTitle { get; set; }
        /// <summary>
        /// Same character rule as the title, but no maximum length is set.
        /// </summary>
        [Required(ErrorMessage = "Course Details is required")]
        [RegularExpression("^[^`+\\[\\]{}\\\\<>]+$", ErrorMessage = "Additional Details cannot contain special characters")]
        public string ProgramAdditionalDetails { get; set; }
        /// <summary>
        /// Only presence and a 500-character cap are checked, with no check on the link's format.
        /// </summary>
        [Required(ErrorMessage = "Course URL or MGS Link is required")]
        [MaxLength(500, ErrorMessage = "Course Link URL is too long")]
        public string ProgramLink { get; set; }
        public string LocationType { get; set; }
        public int LocationTypeID { get; set; }
        public int ProgramTiming { get; set; }
        public string ProgramTimingDisplay { get; set; }
        /// <summary>
        /// These nullable timings and their unit IDs can be left empty. ProgramTiming and
        /// TimingUnitID are non-nullable and default to 0 when unset.
        /// </summary>
        public int? ManagedProgramTiming { get; set; }
        public int? FranchisedProgramTiming { get; set; }
        public int TimingUnitID { get; set; }
        public string TimingUnit { get; set; }
        public int? ManagedTimingUnitID { get; set; }
        public int? FranchisedTimingUnitID { get; set; }
        public bool Archived { get; set; }
        public bool IsProgramArchived { get; set; }
        public bool HasDependencies { get; set; }

        public int? MFTypeID { get; set; }

        public List<ContinentViewModel> ContinentList { get; set; }
        public List<BrandViewModel> BrandList { get; set; }
        public List<LevelViewModel> LevelList { get; set; }
        public List<WorkareaViewModel> WorkareaList { get; set; }
        public List<FunctionViewModel> FunctionList { get; set; }
    }
}
