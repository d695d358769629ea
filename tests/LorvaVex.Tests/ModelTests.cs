/*
 * Tests the admin and learning-plan model classes in process against the database, without HTTP.
 * Each test creates rows with GUID-tagged names through the admin models, then reads them back
 * through LearningPlanModels with the include-archived flag to learn their IDs. Rows are removed
 * in finally: courses before work areas, and functions before continents and brands. The model
 * methods report success as a count or an ID. They refuse duplicates and deletes that links block
 * by returning 0, which the assertions rely on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorvaVex.DataLayer;
using LorvaVex.Models;
using LorvaVex.Models.Admin;
using LorvaVex.ViewModels.Admin;
using LorvaVex.ViewModels.Home;
using LorvaVex.ViewModels.LearningPlan;
using Xunit;
using static LorvaVex.SharedLibrary.Resources;

namespace LorvaVex.Tests
{
    // The model classes against PostgreSQL through the SQL Server stand-in; unique names, every row removed.
    public class ModelTests
    {
        /// <summary>
        /// Passed wherever a filter or mapping list should be empty.
        /// </summary>
        static readonly List<int> None = new List<int>();
        static readonly LearningPlanModels Plan = new LearningPlanModels();
        static List<int> L(params int[] ids) { return ids.ToList(); }
        /// <summary>
        /// The kind plus eight hex digits of a new GUID, so each row can be found by its exact
        /// name.
        /// </summary>
        static string Name(string kind) { return kind + " " + Guid.NewGuid().ToString("N").Substring(0, 8); }

        static ContinentViewModel NewContinent()
        {
            var name = Name("Continent");
            // Returns 1 when the row was inserted. The include-archived lookup below then finds it
            // and reads its ID.
            Assert.Equal(1, new ContinentsAdminModels().InsertContinent(1, new ContinentViewModel { ContinentName = name }));
            return Plan.GetContinents(1, true).Single(c => c.ContinentName == name);
        }

        static BrandViewModel NewBrand()
        {
            var name = Name("Brand");
            Assert.Equal(1, new BrandsAdminModels().InsertBrand(1, new BrandViewModel { BrandName = name }));
            return Plan.GetBrands(true).Single(b => b.BrandName == name);
        }

        [Fact]
        public void ContinentIsListedForUsersUntilArchivedAndADuplicateNameIsRefused()
        {
            var admin = new ContinentsAdminModels();
            var continent = NewContinent();
            try
            {
                // An upper-case copy of an existing name is refused with 0, so duplicate checks
                // ignore case.
                Assert.Equal(0, admin.InsertContinent(1, new ContinentViewModel { ContinentName = continent.ContinentName.ToUpper() }));
                // Without the include-archived flag only active continents are listed.
                // HasDependencies is false because nothing links to this one yet.
                Assert.Contains(Plan.GetContinents(1), c => c.ContinentID == continent.ContinentID && c.HasDependencies == false);
                continent.Archived = true;
                Assert.Equal(1, admin.ArchiveContinent(1, continent));
                Assert.DoesNotContain(Plan.GetContinents(1), c => c.ContinentID == continent.ContinentID);
                // The archived continent is still returned with the flag set, marked Archived.
                Assert.True(Plan.GetContinents(1, true).Single(c => c.ContinentID == continent.ContinentID).Archived);
            }
            finally { admin.DeleteContinent(1, continent); }
            // After deletion it is gone even from the list that includes archived rows.
            Assert.DoesNotContain(Plan.GetContinents(1, true), c => c.ContinentID == continent.ContinentID);
        }

        [Fact]
        public void UserIsAddedOnceAsNonAdministratorAndCanBeMadeAdministrator()
        {
            // Spaces are removed so the EID is a single token.
            var eid = Name("eid").Replace(" ", "");
            var users = new UserModels();
            try
            {
                Assert.Equal(1, users.InsertUser(new UserViewModel { EID = eid }));
                // A second insert for the same EID returns 0 rather than adding another user.
                Assert.Equal(0, users.InsertUser(new UserViewModel { EID = eid }));
                var user = users.GetUser(eid);
                Assert.True(user.UserID > 0);
                Assert.False(user.IsAdmin);
                // A newly inserted user gets ManagedFranchised 2 and is not an administrator.
                Assert.Equal(2, user.ManagedFranchised);
                user.IsAdmin = true;
                Assert.Equal(1, users.UpdateAdminUser(user));
                Assert.True(users.GetUser(eid).IsAdmin);
            }
            finally
            {
                // Users are removed directly through the entity context by EID.
                using (var db = new RenmevikLPTEntities()) { db.Users.RemoveRange(db.Users.Where(u => u.EID == eid)); db.SaveChanges(); }
            }
        }

        [Fact]
        public void CourseWithMappingsIsFoundByAdminAndInTheLearningPlanWithItsTimingText()
        {
            var continent = NewContinent();
            var brand = NewBrand();
            var areas = new WorkareasAdminModels();
            var area = new WorkareaViewModel { WorkareaName = Name("Area"), WorkareaType = "Work Area" };
            var role = new WorkareaViewModel { WorkareaName = Name("Role"), WorkareaType = "Management Role" };
            var courses = new CoursesAdminModels();
            // Both location types; no link or details (SqlString.Null).
            var course = new AddEditCourseViewModel { ProgramTitle = Name("Course"), MFTypeID = 0,
                ManagedProgramTiming = 0, ManagedTimingUnitID = 1, FranchisedProgramTiming = 3, FranchisedTimingUnitID = 2 };
            try
            {
                Assert.Equal(1, areas.InsertWorkarea(1, area));
                area.WorkareaID = Plan.GetWorkareas(1, 1, true).Single(w => w.WorkareaName == area.WorkareaName).WorkareaID;
                Assert.Equal(1, areas.InsertWorkarea(1, role));
                role.WorkareaID = Plan.GetWorkareas(1, 1, true).Single(w => w.WorkareaName == role.WorkareaName).WorkareaID;
                // InsertCourse returns the new ProgramID; inserting the same course again returns
                // 0.
                course.ProgramID = courses.InsertCourse(1, course);
                Assert.True(course.ProgramID > 0);
                Assert.Equal(0, courses.InsertCourse(1, course));
                // Maps the continent, the brand and level 1, pairs the work area with level 1, and
                // passes the role's ID with no level and no functions. It returns 1 on success.
                Assert.Equal(1, courses.UpdateCourseMappings(1, course.ProgramID, L(continent.ContinentID), L(brand.BrandID),
                    L(1), new List<LevelWorkareaViewModel> { new LevelWorkareaViewModel { LevelID = 1, WorkareaID = area.WorkareaID } }, L(role.WorkareaID), None));

                var found = Assert.Single(courses.GetCourses(1, new ManageCoursesViewModel { CourseTitleSearch = course.ProgramTitle }, continent.ContinentID, null, null, null, null, None));
                Assert.Equal(course.ProgramID, found.ProgramID);
                // The ?? makes this pass only when both the link and the details are null.
                Assert.Null(found.ProgramLink ?? found.ProgramAdditionalDetails);
                Assert.Equal("Managed / Franchised", found.LocationType);
                // TimingUnit joins the managed unit name and the franchised unit name with " / ".
                Assert.Equal("Due Immediately / Weeks", found.TimingUnit);
                Assert.Equal(3, found.FranchisedProgramTiming);

                var mapping = courses.GetCourseMapping(course.ProgramID);
                Assert.Equal(new[] { continent.ContinentID }, mapping.ContinentIDs);
                Assert.Equal(new[] { brand.BrandID }, mapping.BrandIDs);
                Assert.Equal(new[] { 1 }, mapping.LevelIDs);
                // The role, saved without a level, comes back with LevelID 0 and sorts before the
                // work area.
                Assert.Equal(new[] { "Management Role," + role.WorkareaID + ",0", "Work Area," + area.WorkareaID + ",1" },
                    mapping.LevelWorkareaList.Select(pair => pair.WorkareaType + "," + pair.WorkareaID + "," + pair.LevelID));
                // A course with no functions yields a null FunctionIDs rather than an empty array.
                Assert.Null(mapping.FunctionIDs);

                // Location 1 gives the managed timing and location 2 the franchised one, for a
                // user in the work area at level 1 with no functions chosen.
                Func<int, List<ProgramViewModel>> items = location => Plan.GetProgramItems(1, continent.ContinentID, brand.BrandID, 1,
                    area.WorkareaID, new List<FunctionViewModel>(), null, location);
                Assert.Equal("Due Immediately", Assert.Single(items(1)).TimingDescription);
                Assert.Equal("Within first 3 weeks", Assert.Single(items(2)).TimingDescription);
                // The management role matches at the course's level (1) only, not at level 2.
                Func<int, List<ProgramViewModel>> asRole = level => Plan.GetProgramItems(1, continent.ContinentID, brand.BrandID, level,
                    null, new List<FunctionViewModel>(), role.WorkareaID, 1);
                Assert.Single(asRole(1));
                Assert.Empty(asRole(2));
                // A timing of -1 reads as "As Needed", and franchised 365 in unit 2 reads as
                // "Within first 12+ Months".
                course.ManagedProgramTiming = -1;
                course.FranchisedProgramTiming = 365;
                Assert.Equal(1, courses.UpdateCourse(1, course));
                Assert.Equal("As Needed", Assert.Single(items(1)).TimingDescription);
                Assert.Equal("Within first 12+ Months", Assert.Single(items(2)).TimingDescription);
                course.Archived = true;
                Assert.Equal(1, courses.ArchiveCourse(1, course));
                // An archived course no longer appears in the plan items, even before it is
                // deleted.
                Assert.Empty(items(1));
                Assert.Equal(1, courses.DeleteCourse(1, course.ProgramID));
            }
            finally
            {
                // Runs on every path, so a course left by a failed assertion is found by its title
                // and removed.
                foreach (var left in courses.GetCourses(1, new ManageCoursesViewModel { CourseTitleSearch = course.ProgramTitle }, null, null, null, null, null, None))
                    courses.DeleteCourse(1, left.ProgramID);
                areas.DeleteWorkarea(1, area);
                areas.DeleteWorkarea(1, role);
                new ContinentsAdminModels().DeleteContinent(1, continent);
                new BrandsAdminModels().DeleteBrand(1, brand);
            }
        }

        [Fact]
        public void FunctionKeepsItsLinksAndItsContinentIsNotDeletedWhileLinked()
        {
            var continent = NewContinent();
            var brand = NewBrand();
            var functions = new FunctionsAdminModels();
            var function = new FunctionViewModel { FunctionName = Name("Function") };
            try
            {
                // InsertFunction returns the new FunctionID and links the continent, the brand and
                // levels 1 and 2.
                function.FunctionID = functions.InsertFunction(1, function, L(continent.ContinentID), L(brand.BrandID), L(1, 2));
                Assert.True(function.FunctionID > 0);
                // A second function with the same name is refused with 0, even with no links.
                Assert.Equal(0, functions.InsertFunction(1, function, None, None, None));
                Assert.Equal(new[] { continent.ContinentID }, functions.GetFunctionAreaData(1, JobAreas.Continent, function.FunctionID));
                Assert.Equal(new[] { brand.BrandID }, functions.GetFunctionAreaData(1, JobAreas.Brand, function.FunctionID));
                Assert.Equal(new[] { 1, 2 }, functions.GetFunctionAreaData(1, JobAreas.Level, function.FunctionID).OrderBy(i => i));
                Assert.Contains(Plan.GetFunctions(1, continent.ContinentID, brand.BrandID, 2), f => f.FunctionID == function.FunctionID);
                // The level list 1,3 shares only level 1 with the function's levels 1 and 2, and
                // the function is still found.
                Assert.Equal(new[] { function.FunctionID }, functions.GetFunctionsByCategory(1, L(continent.ContinentID), L(brand.BrandID), L(1, 3)));

                function.FunctionName += " b";
                // The update replaces the links: the brand links are cleared and the level links
                // become just level 3.
                Assert.Equal(1, functions.UpdateFunction(1, function, L(continent.ContinentID), None, L(3)));
                Assert.Empty(functions.GetFunctionAreaData(1, JobAreas.Brand, function.FunctionID));
                Assert.Equal(new[] { 3 }, functions.GetFunctionAreaData(1, JobAreas.Level, function.FunctionID));
                Assert.Contains(functions.GetAllFunctions(1), f => f.FunctionID == function.FunctionID && f.FunctionName == function.FunctionName);

                // The translation is removed first, then the still-linked continent fails: both roll back.
                var continents = new ContinentsAdminModels();
                Assert.Equal(0, continents.DeleteContinent(1, continent));
                // The failed delete leaves the continent listed, with HasDependencies true.
                Assert.Contains(Plan.GetContinents(1), c => c.ContinentID == continent.ContinentID && c.HasDependencies == true);
                Assert.Equal(1, functions.DeleteFunction(1, function));
                Assert.Equal(1, continents.DeleteContinent(1, continent));
            }
            finally
            {
                // On the success path these rows are already deleted, and the return values are
                // ignored.
                functions.DeleteFunction(1, function);
                new ContinentsAdminModels().DeleteContinent(1, continent);
                new BrandsAdminModels().DeleteBrand(1, brand);
            }
        }
    }
}
