/*
 * Exercises the Admin/Courses endpoints end to end over HTTP. A class fixture first inserts a
 * continent, brand, work area, management role and function, each tagged with a random string.
 * Each test then posts course forms and searches through one shared client. JSON replies are
 * turned into XElement trees with the framework's JSON-to-XML reader, so fields are read by
 * element name. Plan checks skip HTTP and call LearningPlanModels directly, using the fixture's
 * IDs, to compare what an admin saved with what a user's plan returns. The fixture's Dispose
 * deletes every course carrying the tag before removing the catalogue rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using LorvaVex.Models;
using LorvaVex.Models.Admin;
using LorvaVex.ViewModels.Admin;
using LorvaVex.ViewModels.LearningPlan;
using Xunit;

namespace LorvaVex.Tests
{
    /// <summary>Admin/Courses over HTTP as the debug administrator, with its own catalogue rows.</summary>
    public class CoursesTests : IClassFixture<CoursesTests.Catalogue>
    {
        /// <summary>
        /// xUnit creates this once for the whole class and passes it to the constructor. The insert
        /// calls here return no ID, so each ID is looked up afterwards by its tagged name.
        /// InsertFunction is the exception: its return value is used as the ID.
        /// </summary>
        public class Catalogue : IDisposable
        {
            /// <summary>
            /// The first eight hex digits of a new GUID, appended to every name. The Single lookups
            /// below and the title search in Dispose depend on it matching only this run's rows.
            /// </summary>
            public readonly string Tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            public readonly int Continent, Brand, WorkArea, Role, Function;

            public Catalogue()
            {
                new ContinentsAdminModels().InsertContinent(1, new ContinentViewModel { ContinentName = "CrsCont " + Tag });
                new BrandsAdminModels().InsertBrand(1, new BrandViewModel { BrandName = "CrsBrand " + Tag });
                new WorkareasAdminModels().InsertWorkarea(1, new WorkareaViewModel { WorkareaName = "CrsWA " + Tag, WorkareaType = "Work Area" });
                // Work areas and management roles both go through InsertWorkarea and differ only
                // in WorkareaType, which the course mappings and searches later use to tell them
                // apart.
                new WorkareasAdminModels().InsertWorkarea(1, new WorkareaViewModel { WorkareaName = "CrsRole " + Tag, WorkareaType = "Management Role" });
                var lists = new LearningPlanModels();
                // Single throws if the tagged name matched no row or more than one, so a failed
                // insert shows up as a fixture error rather than inside a test.
                Continent = lists.GetContinents(1, true).Single(x => x.ContinentName == "CrsCont " + Tag).ContinentID;
                Brand = lists.GetBrands(true).Single(x => x.BrandName == "CrsBrand " + Tag).BrandID;
                WorkArea = lists.GetWorkareas(1, 1, true).Single(x => x.WorkareaName == "CrsWA " + Tag).WorkareaID;
                Role = lists.GetWorkareas(1, 1, true).Single(x => x.WorkareaName == "CrsRole " + Tag).WorkareaID;
                // The function is linked to this continent and brand and to level 2 only. The
                // level-2 entry in Course's WorkareaList and the GetFunctionsByCategory check that
                // finds this function depend on that level.
                Function = new FunctionsAdminModels().InsertFunction(1, new FunctionViewModel { FunctionName = "CrsFn " + Tag },
                    new List<int> { Continent }, new List<int> { Brand }, new List<int> { 2 });
            }

            /// <summary>
            /// Deletes in dependency order. Courses go first because they map to all the other
            /// rows. Next comes the function, because a continent that a function still links
            /// cannot be deleted. Then the work area, role, brand and continent.
            /// </summary>
            public void Dispose()
            {
                var courses = new CoursesAdminModels();
                // Searching by the tag catches every course these tests left behind, including one
                // renamed during the edit test. The nulls and the empty list leave the other
                // filters unset.
                foreach (var c in courses.GetCourses(1, new ManageCoursesViewModel { CourseTitleSearch = Tag }, null, null, null, null, null, new List<int>()))
                    courses.DeleteCourse(1, c.ProgramID);
                new FunctionsAdminModels().DeleteFunction(1, new FunctionViewModel { FunctionID = Function });
                new WorkareasAdminModels().DeleteWorkarea(1, new WorkareaViewModel { WorkareaID = WorkArea, WorkareaType = "Work Area" });
                new WorkareasAdminModels().DeleteWorkarea(1, new WorkareaViewModel { WorkareaID = Role, WorkareaType = "Management Role" });
                new BrandsAdminModels().DeleteBrand(1, new BrandViewModel { BrandID = Brand });
                new ContinentsAdminModels().DeleteContinent(1, new ContinentViewModel { ContinentID = Continent });
            }
        }

        const string Page = "Admin/Courses/ManageCourses";
        readonly Catalogue cat;
        readonly HttpClient client = Site.Client();

        public CoursesTests(Catalogue catalogue) { cat = catalogue; }

        /// <summary>
        /// The framework's JSON reader turns objects and arrays into elements with a type
        /// attribute. Array items become elements named item, and JSON null becomes an element with
        /// type="null", which the edit test reads for FunctionIDs. XmlDictionaryReaderQuotas.Max
        /// lifts the reader's size limits.
        /// </summary>
        static XElement Json(string text)
        {
            return XElement.Load(JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(text), XmlDictionaryReaderQuotas.Max));
        }

        /// <summary>
        /// Joins the text of an array element's children with commas, so [5,7] gives "5,7". An
        /// empty array, or a null one with no children, gives an empty string.
        /// </summary>
        static string Ids(XElement list)
        {
            return string.Join(",", list.Elements().Select(x => x.Value));
        }

        /// <summary>A course form: managed 3 weeks, franchised Immediate, mapped at level 2 to the work area and at level 3 to the role.</summary>
        Dictionary<string, string> Course(string action, string title, int id = 0)
        {
            // MFTypeID 0 is read back as "Managed / Franchised". WorkareaList lists each selected
            // level followed by a level|workareaID|type entry for that same level: with work area
            // 41 and role 42 it is "2,2|41|Work Area,3,3|42|Management Role". A level with no
            // entry after it, or an entry for a different level, is refused by the save.
            return new Dictionary<string, string>
            {
                ["action"] = action, ["ProgramID"] = id.ToString(), ["ProgramTitle"] = title, ["ProgramAdditionalDetails"] = "Details",
                ["ProgramLink"] = "http://example.com/course", ["MFTypeID"] = "0",
                ["ManagedProgramTiming"] = "3", ["ManagedTimingUnitID"] = "2", ["FranchisedProgramTiming"] = "", ["FranchisedTimingUnitID"] = "0",
                ["ContinentList"] = cat.Continent.ToString(), ["BrandList"] = cat.Brand.ToString(),
                ["WorkareaList"] = "2,2|" + cat.WorkArea + "|Work Area,3,3|" + cat.Role + "|Management Role", ["FunctionList"] = cat.Function.ToString()
            };
        }

        /// <summary>
        /// Add, edit, archive, unarchive and delete all go through this one endpoint, chosen by the
        /// "action" field. The tests check the returned text for the matching message.
        /// </summary>
        string Save(Dictionary<string, string> form) { return client.PostString("Admin/Courses/SaveCourseChanges", form, Page); }

        /// <summary>
        /// Fails the test unless the reply's success flag is "true". Returns the items of the
        /// result array, one course object each. The criteria keys are the field names GetCourses
        /// binds.
        /// </summary>
        XElement[] Find(Dictionary<string, string> criteria)
        {
            var reply = Json(client.PostString("Admin/Courses/GetCourses", criteria, Page));
            Assert.Equal("true", (string)reply.Element("success"));
            return reply.Element("result").Elements().ToArray();
        }

        /// <summary>
        /// The result object carries ContinentIDs, BrandIDs, LevelIDs, FunctionIDs and
        /// LevelWorkareaList for one course.
        /// </summary>
        XElement Mapping(int id)
        {
            return Json(client.PostString("Admin/Courses/GetCourseMapping", new Dictionary<string, string> { ["programId"] = id.ToString() })).Element("result");
        }

        /// <summary>The user's plan (what BuildPlan shows) for these selections.</summary>
        List<ProgramViewModel> Plan(int ownership, int level, int workarea, string type, bool withFunction = true)
        {
            // Ownership 0 leaves Ownership null. As the first test shows, 1 selects the managed
            // timing and 2 the franchised one. With withFunction false an empty FunctionList is
            // sent.
            var selections = new UserSelectionsViewModel
            {
                Ownership = ownership == 0 ? null : new OwnershipViewModel { OwnershipID = ownership }, Continent = new ContinentViewModel { ContinentID = cat.Continent },
                Brand = new BrandViewModel { BrandID = cat.Brand }, Level = new LevelViewModel { LevelID = level },
                Workarea = new WorkareaViewModel { WorkareaID = workarea, WorkareaType = type },
                FunctionList = withFunction ? new List<FunctionViewModel> { new FunctionViewModel { FunctionID = cat.Function } } : new List<FunctionViewModel>()
            };
            // Calls the model in process rather than the BuildPlan page, and keeps only the
            // program list.
            return new LearningPlanModels().GetBuildPlanCourses(1, selections).ProgramList;
        }

        [Fact]
        public void AddedCourseIsFoundByItsMappingsAndShownInTheUsersPlan()
        {
            // The fixture's management role must already be offered on the manage page before any
            // course is saved.
            Assert.Contains("CrsRole " + cat.Tag, client.GetString(Page));
            string title = "Crs Added " + cat.Tag;
            Assert.Contains("The Course was added successfully.", Save(Course("add", title)));

            // Assert.Single returns the one match and fails on none or several. The title holds
            // the tag, so only this course can match.
            var found = Assert.Single(Find(new Dictionary<string, string> { ["CourseTitleSearch"] = title }));
            int id = (int)found.Element("ProgramID");
            Assert.Equal("Managed / Franchised", (string)found.Element("LocationType"));
            // Managed 3 in unit 2 comes back unchanged, and the blank franchised timing comes back
            // as 0.
            Assert.Equal("3|2|0", found.Element("ManagedProgramTiming").Value + "|" + found.Element("ManagedTimingUnitID").Value + "|" + found.Element("FranchisedProgramTiming").Value);
            // The fixture's continent is new, so a search by continent alone should return just
            // this course. The role search next uses the "id|type" form of workareaItems.
            Assert.Equal(id, (int)Assert.Single(Find(new Dictionary<string, string> { ["continentItems"] = cat.Continent.ToString() })).Element("ProgramID"));
            Assert.Equal(id, (int)Assert.Single(Find(new Dictionary<string, string> { ["workareaItems"] = cat.Role + "|Management Role" })).Element("ProgramID"));

            // In the mapping, the role saved at level 3 comes back with LevelID 0 and is listed
            // first, while the work area keeps level 2.
            var map = Mapping(id);
            // LevelIDs holds both levels the form named (2 and 3), while the continent, brand and
            // function lists each hold the one fixture ID.
            Assert.Equal(cat.Continent + "/" + cat.Brand + "/2,3/" + cat.Function,
                Ids(map.Element("ContinentIDs")) + "/" + Ids(map.Element("BrandIDs")) + "/" + Ids(map.Element("LevelIDs")) + "/" + Ids(map.Element("FunctionIDs")));
            Assert.Equal(new[] { "0|" + cat.Role + "|Management Role", "2|" + cat.WorkArea + "|Work Area" },
                map.Element("LevelWorkareaList").Elements().Select(w => w.Element("LevelID").Value + "|" + w.Element("WorkareaID").Value + "|" + w.Element("WorkareaType").Value));

            // Managed users at level 2 in the work area, franchised users in the role; a course with functions needs one of them picked.
            Assert.Equal("Within first 3 weeks", Plan(1, 2, cat.WorkArea, "Work Area").Single(p => p.ProgramID == id).TimingDescription);
            Assert.Equal("Due Immediately", Plan(2, 3, cat.Role, "Management Role").Single(p => p.ProgramID == id).TimingDescription);
            // With no property type chosen the plan is the franchised one.
            Assert.Equal("Due Immediately", Plan(0, 3, cat.Role, "Management Role").Single(p => p.ProgramID == id).TimingDescription);
            Assert.DoesNotContain(Plan(1, 2, cat.WorkArea, "Work Area", false), p => p.ProgramID == id);
        }

        [Fact]
        public void EditArchiveUnarchiveAndDelete()
        {
            // Find(...)[0] takes the first match without checking the count; the tagged title
            // keeps it unique.
            Assert.Contains("success", Save(Course("add", "Crs Edit " + cat.Tag)));
            int id = (int)Find(new Dictionary<string, string> { ["CourseTitleSearch"] = "Crs Edit " + cat.Tag })[0].Element("ProgramID");

            var edit = Course("edit", "Crs Renamed " + cat.Tag, id);
            // MFTypeID 2 makes the course franchised only, FranchisedTimingUnitID -1 reads back as
            // the unit "As Needed", the mappings shrink to the role at level 3, and removing
            // FunctionList drops the function mapping. Lines further down check each of these.
            edit["MFTypeID"] = "2"; edit["FranchisedTimingUnitID"] = "-1"; edit["WorkareaList"] = "3,3|" + cat.Role + "|Management Role"; edit.Remove("FunctionList");
            Assert.Contains("The Course was updated successfully.", Save(edit));
            // A course update that fails (a timing unit that does not exist) is reported and leaves the mappings.
            var failed = Course("edit", "Crs Failed " + cat.Tag, id);
            failed["MFTypeID"] = "1"; failed["ManagedTimingUnitID"] = "99";
            Assert.Contains("There was a problem updating the Course.", Save(failed));
            // The title is still "Crs Renamed", so the failed update changed neither the title nor
            // the franchised-only type.
            var found = Assert.Single(Find(new Dictionary<string, string> { ["CourseTitleSearch"] = "Crs Renamed " + cat.Tag }));
            Assert.Equal(id + "|Franchised|As Needed", found.Element("ProgramID").Value + "|" + found.Element("LocationType").Value + "|" + found.Element("TimingUnit").Value);
            var map = Mapping(id);
            // With no function left, FunctionIDs is JSON null, which the XML reader marks with
            // type="null" instead of an empty array.
            Assert.Equal("3|" + cat.Role + "|null", Ids(map.Element("LevelIDs")) + "|" + map.Element("LevelWorkareaList").Elements().Single().Element("WorkareaID").Value
                + "|" + map.Element("FunctionIDs").Attribute("type").Value);
            // A franchised user at level 3 in the role now gets "As Needed", with no function
            // picked since the course has none.
            Assert.Equal("As Needed", Plan(2, 3, cat.Role, "Management Role", false).Single(p => p.ProgramID == id).TimingDescription);

            // Start and end both equal to the ID narrow the search to this one course.
            // StartCourseID alone, on the next line, returns it among others.
            var byId = new Dictionary<string, string> { ["StartCourseID"] = id.ToString(), ["EndCourseID"] = id.ToString() };
            Assert.Contains(Find(new Dictionary<string, string> { ["StartCourseID"] = id.ToString() }), c => (int)c.Element("ProgramID") == id);
            // Archive, unarchive and delete post only ProgramID, action and Archived, not the full
            // course form.
            var state = new Dictionary<string, string> { ["ProgramID"] = id.ToString(), ["action"] = "archive", ["Archived"] = "true" };
            Assert.Contains("The Course was archived successfully.", Save(state));
            Assert.Equal("true", Find(byId).Single().Element("Archived").Value);
            // An archived course drops out of the user's plan and comes back once unarchived.
            Assert.DoesNotContain(Plan(2, 3, cat.Role, "Management Role"), p => p.ProgramID == id);
            state["action"] = "unarchive"; state["Archived"] = "false";
            Assert.Contains("The Course was unarchived successfully.", Save(state));
            Assert.Equal("false", Find(byId).Single().Element("Archived").Value);
            Assert.Contains(Plan(2, 3, cat.Role, "Management Role"), p => p.ProgramID == id);

            state["action"] = "delete";
            Assert.Contains("The Course was deleted successfully.", Save(state));
            // After deletion the ID search returns an empty result array with success still true.
            Assert.Empty(Find(byId));
        }

        [Fact]
        public void SaveAndSearchRejectMissingChoices()
        {
            string title = "Crs Rejected " + cat.Tag;
            var form = Course("add", title);
            // Without BrandList the save is refused before any timing or level checks are
            // reported.
            form.Remove("BrandList");
            Assert.Contains("Missing Continent or Brand selection", Save(form));
            form = Course("add", title);
            // MFTypeID 0 needs a managed timing, so an empty one is refused.
            form["ManagedProgramTiming"] = "";
            Assert.Contains("Missing or invalid Timing Value", Save(form));
            form = Course("add", title);
            // Level 3 is listed with no level|workarea entry after it.
            form["WorkareaList"] = "2,2|" + cat.WorkArea + "|Work Area,3";
            Assert.Contains("Missing Level/Work Area selection", Save(form));
            // Level 2 is followed by an entry for level 3, which is refused the same way.
            form["WorkareaList"] = "2,3|" + cat.WorkArea + "|Work Area";
            Assert.Contains("Missing Level/Work Area selection", Save(form));

            // An entry with no work-area ID after the level is refused by the search itself. The
            // raw text is checked here because Find would fail on a false success flag.
            Assert.Contains("must be selected", client.PostString("Admin/Courses/GetCourses", new Dictionary<string, string> { ["workareaItems"] = "0|" }, Page));

            // Functions for categories: the course's continent, brand and level 2 find its function; no level finds none.
            var categories = new Dictionary<string, string> { ["continentIDs"] = cat.Continent.ToString(), ["brandIDs"] = cat.Brand.ToString(), ["levelIDs"] = "2" };
            Assert.Equal(cat.Function.ToString(), Ids(Json(client.PostString("Admin/Courses/GetFunctionsByCategory", categories)).Element("result")));
            categories.Remove("levelIDs");
            // No levels gives an empty result with success still true, not an error.
            var none = Json(client.PostString("Admin/Courses/GetFunctionsByCategory", categories));
            Assert.Equal("true", (string)none.Element("success"));
            Assert.Empty(none.Element("result").Elements());
            // None of the rejected saves created a course under the title.
            Assert.Empty(Find(new Dictionary<string, string> { ["CourseTitleSearch"] = title }));
        }
    }
}
