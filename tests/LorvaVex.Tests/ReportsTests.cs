/*
 * Runs five admin reports over HTTP against rows that the nested Plans fixture creates once for
 * the whole class. The fixture inserts a continent, brand, work area, course and user, all with
 * unique names, and maps the course to them. It takes a logon report snapshot, then logs the same
 * plan twice for the new user. Each test posts form fields through Report, which first fetches the
 * report's page for an anti-forgery token and then decodes the JSON reply into a dynamic object.
 * The tests read its success, data, hasErrors and message members. Dispose archives the inserted
 * items once all tests have run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using LorvaVex.Models;
using LorvaVex.Models.Admin;
using LorvaVex.ViewModels.Admin;
using LorvaVex.ViewModels.Home;
using LorvaVex.ViewModels.LearningPlan;
using Xunit;

namespace LorvaVex.Tests
{
    /// <summary>
    /// The five admin reports over HTTP, after two plans logged today (as BuildPlan logs
    /// them) for a new user with a new continent, brand, work area and course.
    /// </summary>
    public class ReportsTests : IClassFixture<ReportsTests.Plans>
    {
        /// <summary>
        /// xUnit builds this once for all ReportsTests and disposes it afterwards, so every test
        /// sees the same two logged plans and reads its names and ids from these fields.
        /// </summary>
        public class Plans : IDisposable
        {
            /// <summary>
            /// The first 8 hex characters of a new GUID make the names unique in the shared
            /// database, so the Single lookups below and in the tests match only this run's rows.
            /// </summary>
            public readonly string Sfx = Guid.NewGuid().ToString("N").Substring(0, 8);
            public readonly string EID, Continent, Brand, Workarea, Course;
            public readonly int UserID, ContinentID, BrandID, WorkareaID, CourseID;
            /// <summary>
            /// Today's logon report from before the plans are logged, so the logon test can compare
            /// differences rather than absolute counts, which other tests also raise.
            /// </summary>
            public readonly dynamic LogonBefore;
            /// <summary>
            /// Signed in by Site.Client and kept for the fixture's life, so every report request
            /// goes through one session.
            /// </summary>
            public readonly HttpClient Admin = Site.Client();

            public Plans()
            {
                EID = "rpt-" + Sfx; Continent = "Rpt Continent " + Sfx; Brand = "Rpt Brand " + Sfx;
                Workarea = "Rpt Area " + Sfx; Course = "Rpt Course " + Sfx;
                // The insert calls' results aren't used here; each id is found afterwards by
                // listing and matching the unique name.
                var lists = new LearningPlanModels();
                new ContinentsAdminModels().InsertContinent(1, new ContinentViewModel { ContinentName = Continent });
                ContinentID = lists.GetContinents(1, true).Single(x => x.ContinentName == Continent).ContinentID;
                new BrandsAdminModels().InsertBrand(1, new BrandViewModel { BrandName = Brand });
                BrandID = lists.GetBrands(true).Single(x => x.BrandName == Brand).BrandID;
                new WorkareasAdminModels().InsertWorkarea(1, new WorkareaViewModel { WorkareaName = Workarea, WorkareaType = "Work Area" });
                WorkareaID = lists.GetWorkareas(1, 1, true).Single(x => x.WorkareaName == Workarea).WorkareaID;
                var courses = new CoursesAdminModels();
                // Both managed and franchised timings are given with MFTypeID 0; the associations
                // test expects one row for each location type.
                CourseID = courses.InsertCourse(1, new AddEditCourseViewModel { ProgramTitle = Course, ProgramAdditionalDetails = "d", ProgramLink = "http://x/",
                    MFTypeID = 0, ManagedProgramTiming = 1, ManagedTimingUnitID = 1, FranchisedProgramTiming = 2, FranchisedTimingUnitID = 2 });
                Assert.True(CourseID > 0);
                // Maps the course to the new continent, the new brand, level 2 and the new work
                // area at level 2, so the plan below can select the course; the last two lists are
                // empty.
                courses.UpdateCourseMappings(1, CourseID, new List<int> { ContinentID }, new List<int> { BrandID }, new List<int> { 2 },
                    new List<LevelWorkareaViewModel> { new LevelWorkareaViewModel { LevelID = 2, WorkareaID = WorkareaID, WorkareaType = "Work Area" } },
                    new List<int>(), new List<int>());
                var users = new UserModels();
                users.InsertUser(new UserViewModel { EID = EID });
                // The id is read back by EID for the UserList filters in the tests.
                UserID = users.GetUser(EID).UserID;

                // This must run before LogUserSelections so that the difference the logon test
                // measures includes both plans.
                LogonBefore = Report(Admin, "UserLogon", Today());
                // Ownership 1 (shown as "1|Managed" on the pages), level 2, the new continent,
                // brand and work area, no functions, and the one new course.
                var plan = new UserSelectionsViewModel
                {
                    Ownership = new OwnershipViewModel { OwnershipID = 1 },
                    Continent = new ContinentViewModel { ContinentID = ContinentID },
                    Brand = new BrandViewModel { BrandID = BrandID },
                    Level = new LevelViewModel { LevelID = 2 },
                    Workarea = new WorkareaViewModel { WorkareaID = WorkareaID, WorkareaType = "Work Area" },
                    FunctionList = new List<FunctionViewModel>(),
                    ProgramList = new List<ProgramViewModel> { new ProgramViewModel { ProgramID = CourseID } }
                };
                // The same plan is logged twice, so the per-item counts and row counts the tests
                // expect are 2.
                Assert.True(users.LogUserSelections(EID, plan) > 0);
                Assert.True(users.LogUserSelections(EID, plan) > 0);
            }

            // Logged items can't be deleted, so they are archived.
            public void Dispose()
            {
                // Archives the course first, then the work area, brand and continent, which is the
                // reverse of the order they were created in.
                new CoursesAdminModels().ArchiveCourse(1, new AddEditCourseViewModel { ProgramID = CourseID, Archived = true });
                new WorkareasAdminModels().ArchiveWorkarea(1, new WorkareaViewModel { WorkareaID = WorkareaID, WorkareaType = "Work Area", Archived = true });
                new BrandsAdminModels().ArchiveBrand(1, new BrandViewModel { BrandID = BrandID, Archived = true });
                new ContinentsAdminModels().ArchiveContinent(1, new ContinentViewModel { ContinentID = ContinentID, Archived = true });
            }
        }

        readonly Plans plans;
        /// <summary>
        /// xUnit injects the shared fixture instance.
        /// </summary>
        public ReportsTests(Plans plans) { this.plans = plans; }

        /// <summary>
        /// Form fields for a one-day range in local time as yyyy-MM-dd: Today() gives today for
        /// both dates, and Today(-1) gives yesterday for both. MFTypeID is "0" unless With
        /// overrides it.
        /// </summary>
        static Dictionary<string, string> Today(int days = 0)
        {
            var day = DateTime.Now.AddDays(days).ToString("yyyy-MM-dd");
            return new Dictionary<string, string> { { "StartDate", day }, { "EndDate", day }, { "MFTypeID", "0" } };
        }

        /// <summary>
        /// For example, "Usage" posts to Admin/Reports/GetUsageReport using the token from
        /// Admin/Reports/UsageReport. The reply string is decoded with
        /// System.Web.Helpers.Json.Decode into a dynamic object.
        /// </summary>
        static dynamic Report(HttpClient client, string report, Dictionary<string, string> fields)
        {
            var json = client.PostString("Admin/Reports/Get" + report + "Report", fields, "Admin/Reports/" + report + "Report");
            return System.Web.Helpers.Json.Decode(json);
        }

        /// <summary>
        /// Pairs alternate key and value and are written into the given dictionary, which is also
        /// returned. A later pair replaces an existing key, and an odd count throws when reading
        /// the missing last value.
        /// </summary>
        static Dictionary<string, string> With(Dictionary<string, string> fields, params string[] pairs)
        {
            for (int i = 0; i < pairs.Length; i += 2) fields[pairs[i]] = pairs[i + 1];
            return fields;
        }

        [Fact]
        public void LogonReportCountsUniqueUsersAndLoginsPerDayAndInTotal()
        {
            var before = plans.LogonBefore;
            var after = Report(plans.Admin, "UserLogon", Today());
            Assert.True(after.success);
            // A one-day range must give exactly one per-day totals row.
            var day = Assert.Single((IEnumerable<dynamic>)after.data.UserLogOnTotals);
            // The decoded date is converted to local time before its date is taken, so it compares
            // with the local DateTime.Now.
            Assert.Equal(DateTime.Now.Date, ((DateTime)day.UserDate).ToLocalTime().Date);
            // With a single day, the sums must equal that day's counts.
            Assert.Equal((int)day.UniqueCount, (int)after.data.SumUniqueCount);
            Assert.Equal((int)day.TotalCount, (int)after.data.SumTotalCount);
            // One new user's two plans: at least one more user and two more logins, and (whatever
            // other tests log meanwhile) the logins grow by at least one more than the users.
            int users = after.data.SumUniqueCount - before.data.SumUniqueCount, logins = after.data.SumTotalCount - before.data.SumTotalCount;
            // For example, if nothing else was logged, users is 1 and logins is 2, so the
            // difference is 1. The message shows both differences on failure.
            Assert.True(users >= 1 && logins >= 2 && logins - users >= 1, users + " users, " + logins + " logins");
        }

        [Fact]
        public void UsageReportCountsLoginsByCategoryAndPropertyType()
        {
            // Pairs of CategoryType and the expected item: 1 for the continent, 2 for the brand
            // and 4 for the work area.
            foreach (var c in new[] { Tuple.Create("1", plans.Continent), Tuple.Create("2", plans.Brand), Tuple.Create("4", plans.Workarea) })
            {
                var r = Report(plans.Admin, "Usage", With(Today(), "CategoryType", c.Item1));
                var rows = ((IEnumerable<dynamic>)r.data.UsageTotals).ToList();
                // Both plans were logged today for each new item, so its count is 2; Single fails
                // if the item is missing or listed twice.
                Assert.Equal(2, (int)rows.Single(x => x.CategoryItem == c.Item2).TotalCount);
                Assert.Equal(rows.Sum(x => (int)x.TotalCount), (int)r.data.SumTotalCount);
            }
            // The plans were for a managed property.
            var franchised = Report(plans.Admin, "Usage", With(Today(), "CategoryType", "1", "MFTypeID", "2"));
            // Filtering with MFTypeID 2 drops the continent, because both plans were managed.
            Assert.DoesNotContain((IEnumerable<dynamic>)franchised.data.UsageTotals, x => x.CategoryItem == plans.Continent);
        }

        [Fact]
        public void CourseCountAndListGiveThePlansCoursesByUserOrContinentAndDay()
        {
            var byUser = Report(plans.Admin, "CourseCount", With(Today(), "UserList", plans.UserID.ToString()));
            // One row for each logged plan.
            Assert.Equal(2, byUser.data.Length);
            foreach (var row in byUser.data)
            {
                Assert.Equal(plans.EID, row.EID);
                Assert.Equal(plans.Continent, row.Continent);
                Assert.Equal(plans.Workarea, row.Workarea);
                Assert.Equal("Managed", row.LocationType);
                // Each row counts the single course in the plan.
                Assert.Equal(1, row.NumberOfPrograms);
            }
            // The page offers the user and the work area as the action reads them; the label after
            // "|" decides whether the id is a work area or a management role.
            var page = plans.Admin.GetString("Admin/Reports/CourseCountReport");
            Assert.Contains("<option value=\"" + plans.UserID + "\">" + plans.EID + "</option>", page);
            Assert.Contains("<option value=\"" + plans.WorkareaID + "|Work Area\">", page);
            // With the "Work Area" label, the id matches the plans' work area, so both rows
            // remain.
            Assert.Equal(2, Report(plans.Admin, "CourseCount", With(Today(), "UserList", plans.UserID.ToString(), "WorkareaList", plans.WorkareaID + "|Work Area")).data.Length);
            // The same id labelled "Management Role" matches nothing.
            Assert.Equal(0, Report(plans.Admin, "CourseCount", With(Today(), "UserList", plans.UserID.ToString(), "WorkareaList", plans.WorkareaID + "|Management Role")).data.Length);
            // A comma-joined list of every user id, because the report refuses an empty user list
            // (see the end of this test), so only the continent narrows the result.
            var everyone = string.Join(",", new UserModels().GetUsers().Select(u => u.UserID));
            var byContinent = Report(plans.Admin, "CourseList", With(Today(), "UserList", everyone, "ContinentList", plans.ContinentID.ToString()));
            // The continent is new, so only the fixture's two plans match.
            Assert.Equal(2, byContinent.data.Length);
            foreach (var row in byContinent.data)
                Assert.Equal(plans.Course, row.ProgramTitle);
            // Dates are compared by day: yesterday's range holds none of today's plans.
            Assert.Equal(0, Report(plans.Admin, "CourseList", With(Today(-1), "UserList", plans.UserID.ToString())).data.Length);
            // The dates reach the database as dates, whatever calendar the thread's culture uses.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                // The th-TH culture uses the Thai Buddhist calendar by default, so its years
                // differ from Gregorian ones. The models are called directly, because the culture
                // only affects this thread.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("th-TH");
                var user = new List<int> { plans.UserID };
                var none = new List<int>();
                Assert.Equal(2, new ReportsAdminModels().GetCourseCountReport(1, new CourseCountReportViewModel { StartDate = DateTime.Today, EndDate = DateTime.Today },
                    user, none, none, none, none, none, none).Count);
                Assert.Equal(2, new ReportsAdminModels().GetCourseListReport(1, new CourseListReportViewModel { StartDate = DateTime.Today, EndDate = DateTime.Today },
                    user, none, none, none, none, none, none).Count);
            }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
            // Today() has no UserList.
            var noUser = Report(plans.Admin, "CourseCount", Today());
            Assert.True(noUser.hasErrors);
            Assert.Equal("One or more users must be selected", noUser.message);
        }

        [Fact]
        public void AssociationsReportListsACoursesMappings()
        {
            // The title is padded with spaces and still finds the course, so the search ignores
            // surrounding spaces.
            var r = Report(plans.Admin, "Associations", new Dictionary<string, string> { { "CourseTitleSearch", " " + plans.Course + " " }, { "MFTypeID", "0" } });
            var rows = ((IEnumerable<dynamic>)r.data).ToList();
            // One row for each location type, from the course's two timings.
            Assert.Equal(new[] { "Franchised", "Managed" }, rows.Select(x => (string)x.LocationType).OrderBy(x => x));
            foreach (var row in rows)
            {
                Assert.Equal(plans.CourseID, row.ProgramID);
                Assert.Equal(plans.Continent, row.Continent);
                Assert.Equal(plans.Brand, row.Brand);
                // The work area is shown with its level in parentheses; level 2 is named
                // Supervisor.
                Assert.Equal(plans.Workarea + " (Supervisor)", row.Workarea);
            }
            var nothing = Report(plans.Admin, "Associations", new Dictionary<string, string> { { "CourseTitleSearch", "" }, { "MFTypeID", "0" } });
            Assert.True(nothing.hasErrors);
            Assert.StartsWith("A dropdown item, Course Title", nothing.message);
        }

        [Fact]
        public void EndDateBeforeStartDateIsRefused()
        {
            foreach (var report in new[] { "UserLogon", "Usage", "CourseCount", "CourseList" })
            {
                // Only EndDate moves to yesterday while StartDate stays today. UserList is added
                // so that CourseCount and CourseList fail on the dates and not on a missing user.
                var r = Report(plans.Admin, report, With(Today(), "EndDate", DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"), "UserList", plans.UserID.ToString()));
                Assert.True(r.hasErrors, report);
                // The message decodes as an array, so each entry is cast to string before Contains
                // compares them.
                Assert.Contains("The End Date must be after the Start Date<br>", ((IEnumerable<object>)r.message).Cast<string>());
            }
        }
    }
}
