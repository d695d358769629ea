/*
 * Holds one course's ID and title with continent, brand, level, workarea and function option
 * lists. It also has a single FunctionViewModel kept separate from FunctionList.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using LorvaVex.ViewModels.LearningPlan;

namespace LorvaVex.ViewModels.Admin
{
    [Serializable]
    public class TrainingViewModel
    {
        public int CourseID { get; set; }
        public string CourseTitle { get; set; }

        public List<ContinentViewModel> ContinentList { get; set; }
        public List<BrandViewModel> BrandList { get; set; }
        public List<LevelViewModel> LevelList { get; set; }
        public List<WorkareaViewModel> WorkareaList { get; set; }
        public List<FunctionViewModel> FunctionList { get; set; }
        public FunctionViewModel Function { get; set; }
    }
}
