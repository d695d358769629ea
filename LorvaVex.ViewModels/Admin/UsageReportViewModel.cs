/*
 * Holds a date range, MFTypeID and category type for a usage report. Result rows are
 * UsageViewModel entries, each a category item with its count, and SumTotalCount holds a grand
 * total. Nothing here computes that sum; whoever fills the model sets it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LorvaVex.ViewModels.Admin
{
    [Serializable]
    public class UsageReportViewModel : IValidatableObject
    {
        public int? MFTypeID { get; set; }
        [DataType(DataType.Date)]
        [Required(ErrorMessage = "The report Start Date is required")]
        public DateTime StartDate { get; set; }
        [DataType(DataType.Date)]
        [Required(ErrorMessage = "The report End Date is required")]
        public DateTime EndDate { get; set; }
        public string CategoryType { get; set; }

        public List<UsageViewModel> UsageTotals { get; set; }

        public int SumTotalCount { get; set; }

        //This is my cross field custom validation method for this view model
        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // Rejects only an end date earlier than the start; equal dates pass.
            if (EndDate < StartDate)
            {
                yield return new ValidationResult("The End Date must be after the Start Date");
            }
        }
    }

    [Serializable]
    public class UsageViewModel
    {
        public string CategoryItem { get; set; }
        public int TotalCount { get; set; }
    }
}
