/*
 * One ownership option with its ID, its type text and a separate selected ID.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LorvaVex.ViewModels.LearningPlan
{
    [Serializable]
    public class OwnershipViewModel
    {
        public int OwnershipID { get; set; }
        public string OwnershipType { get; set; }
        public int OwnershipSelectedID { get; set; }           
    }
}
