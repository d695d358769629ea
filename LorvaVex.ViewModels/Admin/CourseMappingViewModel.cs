/*
 * Holds continents, brands, levels, workareas and functions as single strings, not ID lists as in
 * AddEditCourseMappingViewModel. No validation is applied.
 */
using System;
using System.ComponentModel.DataAnnotations;

using LorvaVex.ViewModels.LearningPlan;

namespace LorvaVex.ViewModels.Admin
{
    [Serializable]
    public class CourseMappingViewModel
    {
        public String Continents { get; set; }
        public String Brands { get; set; }
        public String EmployeeLevels { get; set; }
        public String WorkAreas { get; set; }
        public String RoleFunctions { get; set; }        
    }
}
