/*
 * One user's ID, EID and admin flag, plus a nullable ManagedFranchised value that may be unset.
 */
using System;

namespace LorvaVex.ViewModels.Home
{
    [Serializable]
    public class UserViewModel
    {
        public int UserID { get; set; }
        public string EID { get; set; }
        public bool IsAdmin { get; set; }
        public int? ManagedFranchised { get; set; }
    }
}
