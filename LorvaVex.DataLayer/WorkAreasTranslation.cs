/*
 * Name of one work area for one LanguageID; WorkArea1 navigates back to the work area.
 */
namespace LorvaVex.DataLayer
{
    public partial class WorkAreasTranslation
    {
        public int WorkAreaID { get; set; }
        public int LanguageID { get; set; }
        public string WorkArea { get; set; }

        public virtual WorkArea WorkArea1 { get; set; }
    }
}
