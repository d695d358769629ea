/*
 * One level record. The title is required, at most 100 characters, and may not contain backticks,
 * !, $, =, +, square brackets, braces, backslashes, double quotes or angle brackets.
 * HasDependencies is nullable.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LorvaVex.ViewModels.LearningPlan
{
    [Serializable]
    public class LevelViewModel
    {
        public int LevelID { get; set; }
        [Required(ErrorMessage = "Level title is required")]
        [MaxLength(100, ErrorMessage = "Level title text is too long")]
        [RegularExpression("^[^`!$=+\\[\\]{}\\\\\"<>]+$", ErrorMessage = "Specific special characters are not allowed")]
        public string LevelName { get; set; }
        public bool Archived { get; set; }
        public bool? HasDependencies { get; set; }
    }
}
