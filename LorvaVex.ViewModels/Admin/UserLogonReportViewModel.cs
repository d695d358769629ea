/*
 * Holds a date range and MFTypeID for a logon report, with UserLogOnViewModel rows of unique and
 * total counts per date. SumUniqueCount and SumTotalCount are plain settable fields, and nothing
 * here derives them from the rows. Validate rejects a reversed date range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LorvaVex.ViewModels.Admin
{
    [Serializable]
    public class UserLogonReportViewModel : IValidatableObject
    {
        public int? MFTypeID { get; set; }
        [DataType(DataType.Date)]
        [Required(ErrorMessage = "The report Start Date is required")]
        public DateTime StartDate { get; set; }
        [DataType(DataType.Date)]
        [Required(ErrorMessage = "The report End Date is required")]
        public DateTime EndDate { get; set; }

        public List<UserLogOnViewModel> UserLogOnTotals { get; set; }

        public int SumUniqueCount { get; set; }
        public int SumTotalCount { get; set; }

        //This is my cross field custom validation method for this view model
        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // Same-day ranges pass, and only an end date before the start fails.
            if (EndDate < StartDate)
            {
                yield return new ValidationResult("The End Date must be after the Start Date");
            }
        }
    }

    [Serializable]
    public class UserLogOnViewModel
    {
        /// <summary>
        /// UserDate is nullable, so a row can carry counts with no date.
        /// </summary>
        public DateTime? UserDate { get; set; }
        public int UniqueCount { get; set; }
        public int TotalCount { get; set; }
    }
}
