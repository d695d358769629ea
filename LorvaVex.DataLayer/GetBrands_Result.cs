/*
 * Row from GetBrands; unlike the Brand entity it names the text column Brand and adds
 * HasDependencies.
 */
namespace LorvaVex.DataLayer
{
    using System;
    
    public partial class GetBrands_Result
    {
        public int BrandID { get; set; }
        public string Brand { get; set; }
        public Nullable<bool> HasDependencies { get; set; }
        public bool IsBrandArchived { get; set; }
    }
}
