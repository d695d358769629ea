/*
 * Holds the workarea list and one separate workarea record, plus the level list. The single
 * record's annotations check its name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using LorvaVex.ViewModels.LearningPlan;

namespace LorvaVex.ViewModels.Admin
{
    [Serializable]
    public class AllWorkareasViewModel
    {
        public List<LevelViewModel> LevelList { get; set; }
        public List<WorkareaViewModel> WorkareaList { get; set; }
        public WorkareaViewModel Workarea { get; set; }
    }
}
