/*
 * Page content text for one PageContentID and LanguageID; it has no navigation property.
 */
namespace LorvaVex.DataLayer
{
    public partial class PageContentsTranslation
    {
        public int PageContentID { get; set; }
        public int LanguageID { get; set; }
        public string PageContent { get; set; }
    }
}
