/*
 * Row from GetLanguages with a language ID, name and code.
 */
namespace LorvaVex.DataLayer
{
    public partial class GetLanguages_Result
    {
        public int LanguageID { get; set; }
        public string Language { get; set; }
        public string LanguageCode { get; set; }
    }
}
