/*
 * Entity for a continent with an archive flag; its names sit in per-language translation rows, and
 * it links to role functions.
 */
namespace LorvaVex.DataLayer
{
    using System.Collections.Generic;

    public partial class Continent
    {
        public Continent()
        {
            // Both sets start empty, so links can be added before saving.
            this.ContinentsTranslations = new HashSet<ContinentsTranslation>();
            this.RoleFunctions = new HashSet<RoleFunction>();
        }

        public int ContinentID { get; set; }
        public bool IsContinentArchived { get; set; }

        public virtual ICollection<ContinentsTranslation> ContinentsTranslations { get; set; }
        public virtual ICollection<RoleFunction> RoleFunctions { get; set; }
    }
}
