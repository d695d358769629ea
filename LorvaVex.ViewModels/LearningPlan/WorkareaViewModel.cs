/*
 * One workarea record. The name is required, at most 100 characters, and may not contain
 * backticks, !, $, =, +, square brackets, braces, backslashes, double quotes or angle brackets.
 * WorkareaType has no checks, and HasDependencies is nullable.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LorvaVex.ViewModels.LearningPlan
{
    [Serializable]
    public class WorkareaViewModel
    {        
        public int WorkareaID { get; set; }
        [Required(ErrorMessage = "Workarea title is required")]
        [MaxLength(100, ErrorMessage = "Workarea title text is too long")]
        [RegularExpression("^[^`!$=+\\[\\]{}\\\\\"<>]+$", ErrorMessage = "Specific special characters are not allowed")]
        public string WorkareaName { get; set; }
        public string WorkareaType { get; set; }
        public bool Archived { get; set; }
        public bool? HasDependencies { get; set; }
    }
}
