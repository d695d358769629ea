/*
 * Name of one location type for one LanguageID; LocationType1 navigates back to the owning
 * LocationType.
 */
namespace LorvaVex.DataLayer
{
    public partial class LocationTypesTranslation
    {
        public int LocationTypeID { get; set; }
        public int LanguageID { get; set; }
        public string LocationType { get; set; }

        public virtual LocationType LocationType1 { get; set; }
    }
}
