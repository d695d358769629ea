/*
 * Row shape from GetAllRoleFunctions; HasDependencies is nullable, so a NULL from the procedure
 * stays null rather than false.
 */
namespace LorvaVex.DataLayer
{
    using System;
    
    public partial class GetAllRoleFunctions_Result
    {
        public int RoleFunctionID { get; set; }
        public string RoleFunction { get; set; }
        public bool IsRoleFunctionArchived { get; set; }
        public Nullable<bool> HasDependencies { get; set; }
    }
}
