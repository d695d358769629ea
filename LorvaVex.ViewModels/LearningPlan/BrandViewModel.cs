/*
 * One brand record. The name is required, at most 100 characters, and may not contain backticks,
 * !, $, =, +, square brackets, braces, backslashes, double quotes or angle brackets.
 * HasDependencies is nullable.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LorvaVex.ViewModels.LearningPlan
{
    [Serializable]
    public class BrandViewModel
    {
        public int BrandID { get; set; }
        [Required(ErrorMessage = "Brand Name is required")]
        [MaxLength(100, ErrorMessage = "Brand Name is too long")]
        [RegularExpression("^[^`!$=+\\[\\]{}\\\\\"<>]+$", ErrorMessage = "Specific special characters are not allowed")]
        public string BrandName { get; set; }
        public bool Archived { get; set; }
        public bool? HasDependencies { get; set; }
    }
}
