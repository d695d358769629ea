/*
 * Row from GetWorkAreas; the key column is named ID rather than WorkAreaID, and WorkAreaType adds
 * a type label.
 */
namespace LorvaVex.DataLayer
{
    using System;
    
    public partial class GetWorkAreas_Result
    {
        public int ID { get; set; }
        public string WorkArea { get; set; }
        public string WorkAreaType { get; set; }
        public Nullable<bool> HasDependencies { get; set; }
        public bool IsWorkAreaArchived { get; set; }
    }
}
