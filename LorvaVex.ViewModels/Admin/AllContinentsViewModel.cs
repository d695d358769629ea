/*
 * Pairs the full continent list with one separate continent record whose own annotations check its
 * name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using LorvaVex.ViewModels.LearningPlan;

namespace LorvaVex.ViewModels.Admin
{
    [Serializable]
    public class AllContinentsViewModel
    {
        public List<ContinentViewModel> ContinentList { get; set; }
        public ContinentViewModel Continent { get; set; }
    }
}
