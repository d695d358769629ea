/*
 * Pairs the full brand list with one separate brand record whose own annotations check its name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using LorvaVex.ViewModels.LearningPlan;

namespace LorvaVex.ViewModels.Admin
{
    [Serializable]
    public class AllBrandsViewModel
    {
        public List<BrandViewModel> BrandList { get; set; }
        public BrandViewModel Brand { get; set; }
    }
}
