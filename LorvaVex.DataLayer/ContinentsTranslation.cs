/*
 * Holds a continent's name for one LanguageID; Continent1 navigates back to the Continent entity.
 */
namespace LorvaVex.DataLayer
{
    public partial class ContinentsTranslation
    {
        public int ContinentID { get; set; }
        public int LanguageID { get; set; }
        public string Continent { get; set; }

        public virtual Continent Continent1 { get; set; }
    }
}
