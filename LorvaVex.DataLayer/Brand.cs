/*
 * Entity for a brand: an ID, its name in Brand1, an archive flag, and the role functions linked to
 * it.
 */
namespace LorvaVex.DataLayer
{
    using System.Collections.Generic;

    public partial class Brand
    {
        public Brand()
        {
            this.RoleFunctions = new HashSet<RoleFunction>();
        }

        public int BrandID { get; set; }
        public string Brand1 { get; set; }
        public bool IsBrandArchived { get; set; }

        public virtual ICollection<RoleFunction> RoleFunctions { get; set; }
    }
}
