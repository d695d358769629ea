/*
 * Name of a timing unit for one LanguageID, with no navigation property.
 */
namespace LorvaVex.DataLayer
{
    public partial class TimingUnitsTranslation
    {
        public int TimingUnitID { get; set; }
        public int LanguageID { get; set; }
        public string TimingUnit { get; set; }
    }
}
