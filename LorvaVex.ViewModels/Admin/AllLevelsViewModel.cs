/*
 * Pairs the full level list with one separate level record whose own annotations check its title.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using LorvaVex.ViewModels.LearningPlan;

namespace LorvaVex.ViewModels.Admin
{
    [Serializable]
    public class AllLevelsViewModel
    {
        public List<LevelViewModel> LevelList { get; set; }
        public LevelViewModel Level { get; set; }
    }
}
