/*
 * Holds the selected IDs for continents, brands, levels and functions. Workareas are stored as
 * level and workarea pairs rather than as a plain ID list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using LorvaVex.ViewModels.LearningPlan;

namespace LorvaVex.ViewModels.Admin
{
    [Serializable]
    public class AddEditCourseMappingViewModel
    {        
        public List<int> ContinentIDs { get; set; }
        public List<int> BrandIDs { get; set; }
        public List<int> LevelIDs { get; set; }
        /// <summary>
        /// Each entry ties one workarea to one level, so one workarea ID can be listed under
        /// several levels.
        /// </summary>
        public List<LevelWorkareaViewModel> LevelWorkareaList { get; set; }
        public List<int> FunctionIDs { get; set; }
    }
}
