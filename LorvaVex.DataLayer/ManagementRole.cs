/*
 * Entity for a management role with an archive flag; its names are held in
 * ManagementRolesTranslation rows, each tied to a LanguageID.
 */
namespace LorvaVex.DataLayer
{
    using System.Collections.Generic;

    public partial class ManagementRole
    {
        public ManagementRole()
        {
            this.ManagementRolesTranslations = new HashSet<ManagementRolesTranslation>();
        }

        public int ManagementRoleID { get; set; }
        public bool IsManagementRoleArchived { get; set; }

        public virtual ICollection<ManagementRolesTranslation> ManagementRolesTranslations { get; set; }
    }
}
