/*
 * One continent record. The name is required, at most 100 characters, and may not contain
 * backticks, !, $, =, +, square brackets, braces, backslashes, double quotes or angle brackets.
 * HasDependencies is nullable and may be unset.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LorvaVex.ViewModels.LearningPlan
{
    [Serializable]
    public class ContinentViewModel
    {
        public int ContinentID { get; set; }
        [Required(ErrorMessage = "Continent Name is required")]
        [MaxLength(100, ErrorMessage = "Continent Name is too long")]
        [RegularExpression("^[^`!$=+\\[\\]{}\\\\\"<>]+$", ErrorMessage = "Specific special characters are not allowed")]
        public string ContinentName { get; set; }
        public bool Archived { get; set; }
        public bool? HasDependencies { get; set; }
    }
}
