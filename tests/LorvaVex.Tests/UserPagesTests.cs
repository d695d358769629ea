/*
 * Drives the user-facing pages over HTTP, each test with its own cookie session from Site.Client,
 * and uses Body to assert where redirects ended before reading the HTML. Most tests only read
 * pages. The plan test first creates uniquely named continent, brand, work area, two functions and
 * three courses through the models. It then walks the filter page, the JSON lookups and the
 * ReviewPlan post, checks the built plan and the logged report rows, and archives or deletes what
 * it made in a finally block. The maintenance test targets a second site at MaintenanceUrl.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using LorvaVex.Models;
using LorvaVex.Models.Admin;
using LorvaVex.ViewModels.Admin;
using LorvaVex.ViewModels.LearningPlan;
using Xunit;

namespace LorvaVex.Tests
{
    /// <summary>
    /// The user's pages over HTTP: home, help, log out, building a plan, the session filter
    /// and maintenance mode (a second site started with Maintenance=true).
    /// </summary>
    public class UserPagesTests
    {
        /// <summary>
        /// Taken from LORVAVEX_MAINTENANCE_URL, otherwise port 8081 on localhost.
        /// </summary>
        static readonly Uri MaintenanceUrl = new Uri(Environment.GetEnvironmentVariable("LORVAVEX_MAINTENANCE_URL") ?? "http://127.0.0.1:8081/");

        // The page a request ended on (after redirects; "/" is Home/Index) and its HTML.
        static string Body(HttpResponseMessage res, string path)
        {
            var at = res.RequestMessage.RequestUri.AbsolutePath;
            // Asserting here makes a wrong redirect fail with the actual path shown.
            Assert.Equal(path, at == "/" ? "/Home/Index" : at);
            return res.Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void SignInShowsHomeAndHelpAndLogOutShowsMessage()
        {
            var client = Site.Client(signIn: false);
            // The first Home/Index request signs in, as Site.Client does when asked to, so the
            // signed-in links appear.
            var home = client.GetString("Home/Index");
            Assert.Contains("href=\"/LearningPlan/FilterPlan\"", home);
            Assert.Contains("href=\"/Home/Logout\"", home);

            // The help text is page content 3; an admin test may change it meanwhile.
            var before = new HomeModels().GetHelpPageContent(1).HelpText;
            var help = client.GetString("Home/Help");
            var after = new HomeModels().GetHelpPageContent(1).HelpText;
            // The test passes if either snapshot of the help text is shown.
            Assert.True(help.Contains(before) || help.Contains(after), help);

            // Logging out redirects to the home page.
            var loggedOut = Body(client.GetAsync("Home/Logout").Result, "/Home/Index");
            Assert.Contains("You have been logged out", loggedOut);
            Assert.DoesNotContain("href=\"/Home/Logout\"", loggedOut);
        }

        [Fact]
        public void UserPageWithoutSessionGoesHomeTimedOut()
        {
            var client = Site.Client(signIn: false);
            // A user page requested without a session redirects home with the timeout notice.
            var html = Body(client.GetAsync("LearningPlan/FilterPlan").Result, "/Home/Index");
            Assert.Contains("Your current session has timed out", html);
        }

        [Fact]
        public void ReviewPlanWithoutNameShowsMessagesOnTheForm()
        {
            var client = Site.Client();
            // The name and ownership are empty and the continent and brand ids don't exist. The
            // anti-forgery token comes from the FilterPlan page.
            var html = client.PostString("LearningPlan/ReviewPlan", new Dictionary<string, string>
            {
                ["FullName"] = "", ["nameHidden"] = "", ["ownershipHidden"] = "",
                ["continentHidden"] = "999999|Nowhere", ["brandHidden"] = "999999|No brand", ["levelHidden"] = "2|Supervisor",
                ["workareaHidden"] = "", ["functionHidden"] = ""
            }, tokenPage: "LearningPlan/FilterPlan");
            Assert.Contains("Please enter a name or position", html);
            Assert.Contains("Please select a property type", html);
            Assert.Contains("action=\"/LearningPlan/ReviewPlan\"", html);
            // The re-rendered form keeps the level that was posted.
            Assert.Contains("value=\"2|Supervisor\" selected=\"selected\"", html);
        }

        [Fact]
        public void MaintenanceModeShowsNoticeAndSendsUserPagesHome()
        {
            // Not signed in beforehand; the first home request below signs in on the maintenance
            // site.
            var client = Site.Client(signIn: false, url: MaintenanceUrl);
            var home = client.GetString("Home/Index");
            Assert.Contains("Maintenance:", home);
            Assert.Contains("Sunday at 22:00", home); // MaintenanceDateTime in LorvaVex/Web.config
            Assert.DoesNotContain("href=\"/LearningPlan/FilterPlan\"", home);
            // The debug user is an administrator, whom maintenance lets into Administration.
            Assert.Contains("href=\"/Admin/Home/Index\"", home);
            Assert.Contains("Manage courses", Body(client.GetAsync("Admin/Home/Index").Result, "/Admin/Home/Index"));
            // A user page on the maintenance site redirects home, where the notice shows.
            Assert.Contains("Maintenance:", Body(client.GetAsync("LearningPlan/FilterPlan").Result, "/Home/Index"));
        }

        [Fact]
        public void PlanShowsMatchingCoursesWithTimingAndIsLogged()
        {
            var sfx = Guid.NewGuid().ToString("N").Substring(0, 8);
            string continent = "Up Continent " + sfx, brand = "Up Brand " + sfx, workarea = "Up Area " + sfx, fnPicked = "Up Picked " + sfx, fnOther = "Up Other " + sfx;
            string courseA = "Up Course A " + sfx, courseB = "Up Course B " + sfx, courseC = "Up Course C " + sfx, name = "Plan Tester " + sfx;
            var lists = new LearningPlanModels();
            var courses = new CoursesAdminModels();
            var functions = new FunctionsAdminModels();
            new ContinentsAdminModels().InsertContinent(1, new ContinentViewModel { ContinentName = continent });
            new BrandsAdminModels().InsertBrand(1, new BrandViewModel { BrandName = brand });
            new WorkareasAdminModels().InsertWorkarea(1, new WorkareaViewModel { WorkareaName = workarea, WorkareaType = "Work Area" });
            int cid = lists.GetContinents(1, true).Single(x => x.ContinentName == continent).ContinentID;
            int bid = lists.GetBrands(true).Single(x => x.BrandName == brand).BrandID;
            int wid = lists.GetWorkareas(1, 2, true).Single(x => x.WorkareaName == workarea).WorkareaID;
            // Wraps one id in a single-item list, as the mapping methods take lists.
            var one = new Func<int, List<int>>(i => new List<int> { i });
            // Both functions are mapped to the new continent, brand and level 2; InsertFunction
            // returns the new id.
            int fPicked = functions.InsertFunction(1, new FunctionViewModel { FunctionName = fnPicked }, one(cid), one(bid), one(2));
            int fOther = functions.InsertFunction(1, new FunctionViewModel { FunctionName = fnOther }, one(cid), one(bid), one(2));
            // Managed courses: A needs the picked function (3 weeks), B another function, C none (as needed).
            var ids = new[] { Tuple.Create(courseA, 3, (int?)2, fPicked), Tuple.Create(courseB, 0, (int?)null, fOther), Tuple.Create(courseC, -1, (int?)null, 0) }
                .Select(c =>
                {
                    int id = courses.InsertCourse(1, new AddEditCourseViewModel { ProgramTitle = c.Item1, ProgramAdditionalDetails = "About " + c.Item1,
                        ProgramLink = "http://courses.example/" + sfx, MFTypeID = 1, ManagedProgramTiming = c.Item2, ManagedTimingUnitID = c.Item3 });
                    Assert.Equal(1, courses.UpdateCourseMappings(1, id, one(cid), one(bid), one(2),
                        new List<LevelWorkareaViewModel> { new LevelWorkareaViewModel { LevelID = 2, WorkareaID = wid, WorkareaType = "Work Area" } },
                        new List<int>(), c.Item4 == 0 ? new List<int>() : one(c.Item4)));
                    return id;
                }).ToList();
            try
            {
                var client = Site.Client();
                // Sets the session's property type to 1, which the filter page then shows as
                // "1|Managed" selected.
                client.Post("Home/UpdateOwnership", new Dictionary<string, string> { ["ownership"] = "1" });
                var filter = client.GetString("LearningPlan/FilterPlan");
                Assert.Contains("value=\"1|Managed\" selected=\"selected\"", filter);
                Assert.Contains("value=\"" + cid + "|" + continent + "\"", filter);
                Assert.Contains("value=\"" + bid + "|" + brand + "\"", filter);
                // GetFunctions returns JSON listing the functions mapped to this continent, brand
                // and level.
                var found = client.PostString("LearningPlan/GetFunctions", new Dictionary<string, string> { ["continentId"] = cid.ToString(), ["brandId"] = bid.ToString(), ["levelId"] = "2" });
                Assert.Contains("\"FunctionName\":\"" + fnPicked + "\"", found);
                Assert.Contains("\"WorkareaName\":\"" + workarea + "\"", client.PostString("LearningPlan/GetWorkareas", new Dictionary<string, string> { ["levelId"] = "2" }));

                // The hidden fields carry "id|name" strings, the work area carries "id|name|type",
                // and the function field is a comma-separated list that includes "0|(None of the
                // above)".
                var res = client.Post("LearningPlan/ReviewPlan", new Dictionary<string, string>
                {
                    ["FullName"] = name, ["nameHidden"] = name, ["ownershipHidden"] = "1|Managed",
                    ["continentHidden"] = cid + "|" + continent, ["brandHidden"] = bid + "|" + brand, ["levelHidden"] = "2|Supervisor",
                    ["workareaHidden"] = wid + "|" + workarea + "|Work Area", ["functionHidden"] = fPicked + "|" + fnPicked + ",0|(None of the above)"
                }, tokenPage: "LearningPlan/FilterPlan");
                // A valid review redirects to BuildPlan.
                var plan = Body(res, "/LearningPlan/BuildPlan");
                Assert.Contains(name, plan);
                Assert.Contains(courseA + "</td>", plan);
                Assert.Contains("Within first 3 weeks", plan);
                Assert.Contains(courseC + "</td>", plan);
                Assert.Contains("As Needed", plan);
                // B is left out because its only function wasn't picked; A matches the picked
                // function and C needs none.
                Assert.DoesNotContain(courseB, plan);

                // A range from yesterday to tomorrow surely covers today's log. The filter is
                // managed plans for the new continent, with an empty user list.
                var report = new ReportsAdminModels().GetCourseListReport(1, new CourseListReportViewModel { MFTypeID = 1, StartDate = DateTime.Today.AddDays(-1), EndDate = DateTime.Today.AddDays(1) },
                    new List<int>(), one(cid), new List<int>(), new List<int>(), new List<int>(), new List<int>(), new List<int>());
                Assert.Equal(new[] { courseA, courseC }, report.Select(r => r.ProgramTitle).OrderBy(t => t));
                // The plans are logged under the debug user, whom the session signs in.
                Assert.All(report, r => Assert.Equal("debugadmin", r.EID));

                // ResetPlan redirects to FilterPlan and drops the entered name.
                var reset = Body(client.GetAsync("LearningPlan/ResetPlan").Result, "/LearningPlan/FilterPlan");
                Assert.DoesNotContain(name, reset);
            }
            finally
            {
                // Logged items can't be deleted: archive them all, and remove the unlogged course B and its function.
                ids.ForEach(id => courses.ArchiveCourse(1, new AddEditCourseViewModel { ProgramID = id, Archived = true }));
                // B never appeared in a plan, so it is deleted after being archived.
                courses.DeleteCourse(1, ids[1]);
                // fOther was never logged and is deleted; fPicked was logged in the plan, so it is
                // only archived.
                functions.DeleteFunction(1, new FunctionViewModel { FunctionID = fOther });
                functions.ArchiveFunction(1, new FunctionViewModel { FunctionID = fPicked, Archived = true });
                new WorkareasAdminModels().ArchiveWorkarea(1, new WorkareaViewModel { WorkareaID = wid, WorkareaType = "Work Area", Archived = true });
                new BrandsAdminModels().ArchiveBrand(1, new BrandViewModel { BrandID = bid, Archived = true });
                new ContinentsAdminModels().ArchiveContinent(1, new ContinentViewModel { ContinentID = cid, Archived = true });
            }
        }
    }
}
