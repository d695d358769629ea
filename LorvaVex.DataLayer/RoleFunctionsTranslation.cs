/*
 * Name of one role function for one LanguageID; RoleFunction1 navigates back to the role function.
 */
namespace LorvaVex.DataLayer
{
    public partial class RoleFunctionsTranslation
    {
        public int RoleFunctionID { get; set; }
        public int LanguageID { get; set; }
        public string RoleFunction { get; set; }

        public virtual RoleFunction RoleFunction1 { get; set; }
    }
}
