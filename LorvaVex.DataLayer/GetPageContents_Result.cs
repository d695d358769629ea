/*
 * Row from GetPageContents pairing a page section with its content text.
 */
namespace LorvaVex.DataLayer
{
    public partial class GetPageContents_Result
    {
        public int PageContentID { get; set; }
        public string PageSection { get; set; }
        public string PageContent { get; set; }
    }
}
