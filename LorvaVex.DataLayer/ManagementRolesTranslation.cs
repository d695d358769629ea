/*
 * Name of one management role for one LanguageID; ManagementRole1 navigates back to the role
 * entity.
 */
namespace LorvaVex.DataLayer
{
    public partial class ManagementRolesTranslation
    {
        public int ManagementRoleID { get; set; }
        public int LanguageID { get; set; }
        public string ManagementRole { get; set; }

        public virtual ManagementRole ManagementRole1 { get; set; }
    }
}
