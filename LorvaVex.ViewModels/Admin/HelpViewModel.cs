/*
 * Holds one help text record. The text is required and may not contain backticks, dollar signs,
 * plus signs, square brackets or braces.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LorvaVex.ViewModels.Admin
{
    [Serializable]
    public class HelpViewModel
    {
        public int HelpTextID { get; set; }
        [Required(ErrorMessage = "The Help Page content is required")]
        [RegularExpression("^[^`$+\\[\\]{}]+$", ErrorMessage = "Specific special characters are not allowed")]
        public String HelpText { get; set; }
    }
}
