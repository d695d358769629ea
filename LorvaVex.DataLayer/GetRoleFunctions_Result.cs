/*
 * Row from GetRoleFunctions; same columns as GetAllRoleFunctions_Result but a distinct type, so
 * values must be copied between them.
 */
namespace LorvaVex.DataLayer
{
    using System;
    
    public partial class GetRoleFunctions_Result
    {
        public int RoleFunctionID { get; set; }
        public string RoleFunction { get; set; }
        public bool IsRoleFunctionArchived { get; set; }
        public Nullable<bool> HasDependencies { get; set; }
    }
}
