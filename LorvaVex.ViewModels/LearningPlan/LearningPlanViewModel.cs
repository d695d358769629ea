/*
 * Form model with a name or position, option lists for each choice, and a UserSelectionsViewModel
 * holding single picks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LorvaVex.ViewModels.LearningPlan
{
    [Serializable]
    public class LearningPlanViewModel
    {
        /// <summary>
        /// The whole value must match, so only letters, digits, spaces, parentheses, hyphens,
        /// commas and periods pass. An apostrophe, for example, fails.
        /// </summary>
        [Required(ErrorMessage = "Please enter a name or position")]
        [MaxLength(50, ErrorMessage = "Name or position is too long")]
        [RegularExpression(@"[a-zA-Z0-9 ()\-,.]+", ErrorMessage = "Only alphanumeric characters are allowed")]
        public string FullName { get; set; }
        /// <summary>
        /// Required on a list fails only when the list is null. An empty list passes.
        /// </summary>
        [Required(ErrorMessage = "Please select a property type")]
        public List<OwnershipViewModel> OwnershipList { get; set; }
        [Required(ErrorMessage = "Please select a location")]
        public List<ContinentViewModel> ContinentList { get; set; }
        public List<BrandViewModel> BrandList { get; set; }
        public List<LevelViewModel> LevelList { get; set; }
        public List<WorkareaViewModel> WorkareaList { get; set; }
        public List<FunctionViewModel> FunctionList { get; set; }
        public UserSelectionsViewModel UserSelections { get; set; }
    }
}
