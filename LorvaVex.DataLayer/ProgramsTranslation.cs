/*
 * Title and extra details of one program for one LanguageID; Program navigates back to the owning
 * entity.
 */
namespace LorvaVex.DataLayer
{
    public partial class ProgramsTranslation
    {
        public int ProgramID { get; set; }
        public int LanguageID { get; set; }
        public string ProgramTitle { get; set; }
        public string ProgramAdditionalDetails { get; set; }

        public virtual Program Program { get; set; }
    }
}
