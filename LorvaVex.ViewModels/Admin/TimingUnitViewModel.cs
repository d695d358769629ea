/*
 * Pairs a timing unit ID with its display text.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LorvaVex.ViewModels.Admin
{
    [Serializable]
    public class TimingUnitViewModel
    {
        public int TimingUnitID { get; set; }
        public string TimingUnit { get; set; }
    }
}
