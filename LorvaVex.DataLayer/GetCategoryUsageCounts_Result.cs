/*
 * Row from GetCategoryUsageCounts: a Name with its login total, which may be null.
 */
namespace LorvaVex.DataLayer
{
    using System;
    
    public partial class GetCategoryUsageCounts_Result
    {
        public Nullable<int> TotalLogins { get; set; }
        public string Name { get; set; }
    }
}
