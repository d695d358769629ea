/*
 * Pairs a level ID with a workarea ID and the workarea's type text. This is the element type of
 * AddEditCourseMappingViewModel.LevelWorkareaList.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LorvaVex.ViewModels.Admin
{
    [Serializable]
    public class LevelWorkareaViewModel
    {
        public int LevelID { get; set; }
        public int WorkareaID { get; set; }
        public string WorkareaType { get; set; }
    }
}
