/*
 * Holds the function list and one separate function record, alongside continent, brand and level
 * lists. The single record's own annotations check its description.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using LorvaVex.ViewModels.LearningPlan;

namespace LorvaVex.ViewModels.Admin
{
    [Serializable]
    public class AllFunctionsViewModel
    {
        public List<ContinentViewModel> ContinentList { get; set; }
        public List<BrandViewModel> BrandList { get; set; }
        public List<LevelViewModel> LevelList { get; set; }
        public List<FunctionViewModel> FunctionList { get; set; }
        public FunctionViewModel Function { get; set; }
    }
}
