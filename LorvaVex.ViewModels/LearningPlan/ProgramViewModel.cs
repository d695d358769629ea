/*
 * One program with title, details, link, a timing number with its unit ID, and a text description
 * of the timing.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LorvaVex.ViewModels.LearningPlan
{
    [Serializable]
    public class ProgramViewModel
    {
        public int ProgramID{ get; set; }
        public string ProgramTitle { get; set; }
        public string ProgramAdditionalDetails { get; set; }
        public string ProgramLink { get; set; }
        public int TimingUnitID { get; set; }
        public int ProgramTiming { get; set; }
        public string TimingDescription { get; set; }
    }
}
