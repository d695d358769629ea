/*
 * Wraps one email address. It must be present, at most 50 characters, and pass the
 * EmailAddressAttribute format check.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LorvaVex.ViewModels.LearningPlan
{
    [Serializable]
    public class UserEmailAddress
    {        
        [Required(ErrorMessage = "Email address is required")]
        [MaxLength(50, ErrorMessage = "Email address is too long")]        
        [EmailAddress(ErrorMessage="Email address format is not valid")]
        public string EmailAddress { get; set; }
    }
}
