/*
 * Entity for an employee level with an archive flag; its names sit in per-language translation
 * rows and it links to role functions.
 */
namespace LorvaVex.DataLayer
{
    using System.Collections.Generic;

    public partial class EmployeeLevel
    {
        public EmployeeLevel()
        {
            // Empty sets let a new level take links before saving.
            this.EmployeeLevelsTranslations = new HashSet<EmployeeLevelsTranslation>();
            this.RoleFunctions = new HashSet<RoleFunction>();
        }

        public int EmployeeLevelID { get; set; }
        public bool IsEmployeeLevelArchived { get; set; }

        public virtual ICollection<EmployeeLevelsTranslation> EmployeeLevelsTranslations { get; set; }
        public virtual ICollection<RoleFunction> RoleFunctions { get; set; }
    }
}
