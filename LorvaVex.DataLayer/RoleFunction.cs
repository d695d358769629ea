/*
 * Entity for a role function with an archive flag; names sit in per-language translation rows, and
 * it links many-to-many to brands, continents and employee levels, each holding a RoleFunctions
 * collection back.
 */
namespace LorvaVex.DataLayer
{
    using System.Collections.Generic;

    public partial class RoleFunction
    {
        public RoleFunction()
        {
            // All four sets start empty, so links can be added before the entity is saved.
            this.RoleFunctionsTranslations = new HashSet<RoleFunctionsTranslation>();
            this.Brands = new HashSet<Brand>();
            this.Continents = new HashSet<Continent>();
            this.EmployeeLevels = new HashSet<EmployeeLevel>();
        }

        public int RoleFunctionID { get; set; }
        public bool IsRoleFunctionArchived { get; set; }

        public virtual ICollection<RoleFunctionsTranslation> RoleFunctionsTranslations { get; set; }
        public virtual ICollection<Brand> Brands { get; set; }
        public virtual ICollection<Continent> Continents { get; set; }
        public virtual ICollection<EmployeeLevel> EmployeeLevels { get; set; }
    }
}
