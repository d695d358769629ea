/*
 * One function record. The description is required, up to 200 characters, and may not contain
 * backticks, !, $, =, +, square brackets, braces, backslashes, double quotes or angle brackets.
 * HasDependencies is nullable.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LorvaVex.ViewModels.LearningPlan
{
    [Serializable]
    public class FunctionViewModel
    {
        public int FunctionID { get; set; }
        [Required(ErrorMessage = "Please enter a function description")]
        [MaxLength(200, ErrorMessage = "Function description is too long")]
        [RegularExpression("^[^`!$=+\\[\\]{}\\\\\"<>]+$", ErrorMessage = "Specific special characters are not allowed")]
        public string FunctionName { get; set; }
        public bool Archived { get; set; }
        public bool? HasDependencies { get; set; }
    }
}
