/*
 * Row from GetLocationTypes: an ID with its name text.
 */
namespace LorvaVex.DataLayer
{
    public partial class GetLocationTypes_Result
    {
        public int LocationTypeID { get; set; }
        public string LocationType { get; set; }
    }
}
