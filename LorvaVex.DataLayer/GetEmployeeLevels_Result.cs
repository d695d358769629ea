/*
 * Row from GetEmployeeLevels; HasDependencies is a nullable bool, so test for null before using it
 * as a flag.
 */
namespace LorvaVex.DataLayer
{
    using System;
    
    public partial class GetEmployeeLevels_Result
    {
        public int EmployeeLevelID { get; set; }
        public string EmployeeLevel { get; set; }
        public Nullable<bool> HasDependencies { get; set; }
        public bool IsEmployeeLevelArchived { get; set; }
    }
}
