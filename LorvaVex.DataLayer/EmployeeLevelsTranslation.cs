/*
 * Name of one employee level for one LanguageID; EmployeeLevel1 navigates back to its
 * EmployeeLevel entity.
 */
namespace LorvaVex.DataLayer
{
    public partial class EmployeeLevelsTranslation
    {
        public int EmployeeLevelID { get; set; }
        public int LanguageID { get; set; }
        public string EmployeeLevel { get; set; }

        public virtual EmployeeLevel EmployeeLevel1 { get; set; }
    }
}
