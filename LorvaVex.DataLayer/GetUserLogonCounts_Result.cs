/*
 * One row from GetUserLogonCounts: a date with user and login counts, each of them nullable.
 */
namespace LorvaVex.DataLayer
{
    using System;
    
    public partial class GetUserLogonCounts_Result
    {
        public Nullable<System.DateTime> UserLogDate { get; set; }
        public Nullable<int> NumberOfUsers { get; set; }
        public Nullable<int> TotalLogins { get; set; }
    }
}
