/*
 * Row from GetContinents: ID, name text, archive flag and a nullable HasDependencies value.
 */
namespace LorvaVex.DataLayer
{
    using System;
    
    public partial class GetContinents_Result
    {
        public int ContinentID { get; set; }
        public string Continent { get; set; }
        public Nullable<bool> HasDependencies { get; set; }
        public bool IsContinentArchived { get; set; }
    }
}
