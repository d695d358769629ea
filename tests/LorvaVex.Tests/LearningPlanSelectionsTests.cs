/*
 * Calls SaveLearningPlanSelections in process with values posted the way the plan form sends them:
 * an ID and a name joined by "|", plus a third part for the work area's type. The test checks that
 * they come back split into IDs, names and type. FunctionName holds a comma-separated list of
 * id|name pairs; the "(None of the above)" pair is dropped, leaving only function 11. FullName and
 * IsHGC pass through unchanged.
 */
using System.Collections.Generic;
using LorvaVex.Models;
using LorvaVex.ViewModels.LearningPlan;
using Xunit;

namespace LorvaVex.Tests
{
    public class LearningPlanSelectionsTests
    {
        [Fact]
        public void PostedValuesBecomeSelectionsAndNoneOfTheAboveIsDropped()
        {
            var posted = new UserSelectionsViewModel
            {
                FullName = "Front Desk",
                Ownership = new OwnershipViewModel { OwnershipType = "1|Managed" },
                Continent = new ContinentViewModel { ContinentName = "3|Europe" },
                Brand = new BrandViewModel { BrandName = "4|Harbor" },
                Level = new LevelViewModel { LevelName = "2|Supervisor" },
                IsHGC = true,
                Workarea = new WorkareaViewModel { WorkareaName = "7|Finance|Management Role" },
                FunctionList = new List<FunctionViewModel> { new FunctionViewModel { FunctionName = "11|Audit,12|(None of the above)" } }
            };

            var saved = new LearningPlanModels().SaveLearningPlanSelections(1, posted);

            Assert.Equal(1, saved.Ownership.OwnershipID);
            Assert.Equal("Managed", saved.Ownership.OwnershipType);
            Assert.Equal("Front Desk", saved.FullName);
            Assert.Equal(3, saved.Continent.ContinentID);
            Assert.Equal("Harbor", saved.Brand.BrandName);
            Assert.Equal(2, saved.Level.LevelID);
            Assert.True(saved.IsHGC);
            Assert.Equal(7, saved.Workarea.WorkareaID);
            Assert.Equal("Management Role", saved.Workarea.WorkareaType);
            var function = Assert.Single(saved.FunctionList);
            Assert.Equal(11, function.FunctionID);
            Assert.Equal("Audit", function.FunctionName);
        }
    }
}
