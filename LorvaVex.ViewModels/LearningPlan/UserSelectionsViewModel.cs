/*
 * Holds one set of plan choices: a name under the same rules as LearningPlanViewModel.FullName,
 * one ownership, continent, brand, level and workarea, an IsHGC flag, function and program lists,
 * and an email.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LorvaVex.ViewModels.LearningPlan
{
    [Serializable]
    public class UserSelectionsViewModel
    {
        [Required(ErrorMessage = "Please enter a name or position")]
        [MaxLength(50, ErrorMessage = "Name or position is too long")]
        [RegularExpression(@"[a-zA-Z0-9 ()\-,.]+", ErrorMessage = "Only alphanumeric characters are allowed")]
        public string FullName { get; set; }       
        /// <summary>
        /// Only FullName carries attributes at this level. Nested objects such as Email carry their
        /// own.
        /// </summary>
        public OwnershipViewModel Ownership { get; set; }       
        public ContinentViewModel Continent { get; set; }
        public BrandViewModel Brand { get; set; }
        public LevelViewModel Level { get; set; }        
        public bool IsHGC { get; set; }       
        public WorkareaViewModel Workarea { get; set; }      
        public List<FunctionViewModel> FunctionList { get; set; }
        public List<ProgramViewModel> ProgramList { get; set; }
        public UserEmailAddress Email { get; set; }
    }
}
