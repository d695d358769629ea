/*
 * Drives the Admin/JobAreas pages over HTTP for each kind of catalogue entry, checking the result
 * both in the admin list JSON and in what a learning-plan user is offered. Replies are read as raw
 * text: Item cuts out the flat JSON object whose name field equals a given value, and Id reads an
 * integer field from it. Save builds the form field names the admin controller binds, as
 * prefix-dot-field, so one helper serves continents, brands, levels, work areas and functions.
 * Each test deletes its uniquely named rows in finally unless it already deleted them, which it
 * marks by setting the ID to zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using LorvaVex.Models;
using Xunit;

namespace LorvaVex.Tests
{
    /// <summary>Admin/JobAreas: continents, brands, levels, work areas/management roles and functions.</summary>
    public class JobAreasTests
    {
        const string Admin = "Admin/JobAreas/";

        /// <summary>
        /// Eight hex digits from a new GUID, keeping names unique across runs.
        /// </summary>
        static string Tag() { return Guid.NewGuid().ToString("N").Substring(0, 8); }

        /// <summary>The JSON object of the listed item whose name field is name, or null.</summary>
        static string Item(string json, string nameKey, string name)
        {
            // The character classes exclude braces, so only objects with no nested object match.
            // The name is regex-escaped so dots and brackets are taken literally, and the first
            // matching object is returned.
            var m = Regex.Match(json, "\\{[^{}]*\"" + nameKey + "\":\"" + Regex.Escape(name) + "\"[^{}]*\\}");
            return m.Success ? m.Value : null;
        }

        static int Id(string item, string idKey)
        {
            // Expects an unquoted number after the key. If the key is absent the group is empty
            // and int.Parse throws.
            return int.Parse(Regex.Match(item, "\"" + idKey + "\":(\\d+)").Groups[1].Value);
        }

        /// <summary>Posts Save{prefix}Changes with the item's fields as the bound model names them.</summary>
        static string Save(HttpClient c, string prefix, string action, int id, string name, bool archived = false, string type = null,
            Dictionary<string, string> more = null)
        {
            // Entries from more are copied first. The collection initializer then calls Add for
            // the fixed keys, so a key in more that repeats one of them throws. For Continent the
            // fixed keys are Continent.ContinentID, Continent.ContinentName and
            // Continent.Archived.
            var f = new Dictionary<string, string>(more ?? new Dictionary<string, string>())
            {
                { "action", action }, { prefix + "." + prefix + "ID", id.ToString() }, { prefix + "." + prefix + "Name", name },
                { prefix + ".Archived", archived ? "true" : "false" }
            };
            // Only work areas carry a type; it is set through the indexer after the fixed fields.
            if (type != null) f[prefix + ".WorkareaType"] = type;
            return c.PostString(Admin + "Save" + prefix + "Changes", f);
        }

        static string UserFunctions(HttpClient c, int continent, int brand, int level)
        {
            // Returns the JSON list of functions offered for these choices, searched with Item by
            // the tests.
            return c.PostString("LearningPlan/GetFunctions", new Dictionary<string, string>
                { { "continentId", continent.ToString() }, { "brandId", brand.ToString() }, { "levelId", level.ToString() } });
        }

        /// <summary>What the user's plan page offers (FilterPlan's lists, GetWorkareas for level 1).</summary>
        static bool UserSees(HttpClient c, string prefix, string name)
        {
            // Continents, brands and levels are checked in process, without the include-archived
            // flag used elsewhere, so archived rows count as not seen.
            var lp = new LearningPlanModels();
            switch (prefix)
            {
                case "Continent": return lp.GetContinents(1).Any(x => x.ContinentName == name);
                case "Brand": return lp.GetBrands().Any(x => x.BrandName == name);
                case "Level": return lp.GetLevels(1).Any(x => x.LevelName == name);
                // Work areas and roles go through the GetWorkareas endpoint for level 1, which is
                // why their admin list is also fetched with level=1.
                default: return Item(c.PostString("LearningPlan/GetWorkareas", new Dictionary<string, string> { { "levelId", "1" } }), "WorkareaName", name) != null;
            }
        }

        [Theory]
        [InlineData("Continents", "Continent", null)]
        [InlineData("Brands", "Brand", null)]
        [InlineData("Levels", "Level", null)]
        [InlineData("Workareas", "Workarea", "Work Area")]
        [InlineData("Workareas", "Workarea", "Management Role")]
        public void EachKindIsAddedEditedArchivedAndDeletedFromItsPage(string plural, string prefix, string type)
        {
            var c = Site.Client();
            // The manage page must render the name input under the bound field name before any
            // save is tried.
            Assert.Contains("name=\"" + prefix + "." + prefix + "Name\"", c.GetString(Admin + "Manage" + plural));
            string list = Admin + "Get" + plural + (type != null ? "?level=1" : ""), nameKey = prefix + "Name";
            string name = "JA " + prefix + " " + Tag(), renamed = name + " b";
            // Stays 0 until the add succeeds and goes back to 0 after the delete, so finally only
            // removes a row that is still there.
            int id = 0;
            try
            {
                Assert.Contains("added successfully", Save(c, prefix, "add", 0, name, type: type));
                var item = Item(c.GetString(list), nameKey, name);
                Assert.NotNull(item);
                id = Id(item, prefix + "ID");
                if (type != null) Assert.Contains("\"WorkareaType\":\"" + type + "\"", item);

                Assert.Contains("updated successfully", Save(c, prefix, "edit", id, renamed, type: type));
                // After the rename the old name is no longer in the list.
                Assert.Null(Item(c.GetString(list), nameKey, name));
                Assert.True(UserSees(c, prefix, renamed));

                Assert.Contains("archived successfully", Save(c, prefix, "archive", id, renamed, true, type));
                // Archiving keeps the row in the admin list with Archived true, while the user
                // stops seeing it.
                Assert.Contains("\"Archived\":true", Item(c.GetString(list), nameKey, renamed));
                Assert.False(UserSees(c, prefix, renamed));
                Assert.Contains("unarchived successfully", Save(c, prefix, "unarchive", id, renamed, false, type));
                Assert.True(UserSees(c, prefix, renamed));

                Assert.Contains("deleted successfully", Save(c, prefix, "delete", id, renamed, type: type));
                id = 0;
                Assert.Null(Item(c.GetString(list), nameKey, renamed));
            }
            finally
            {
                // Runs only when an assertion failed between the add and the delete.
                if (id > 0) Save(c, prefix, "delete", id, renamed, type: type);
            }
        }

        [Fact]
        public void FunctionKeepsItsContinentsBrandsAndLevels()
        {
            var c = Site.Client();
            string tag = Tag(), name = "JA Function " + tag, renamed = name + " b";
            // These adds are not asserted. If either failed, Item returns null and the Id call
            // throws before the try block starts.
            Save(c, "Continent", "add", 0, "JA Fn Continent " + tag);
            Save(c, "Brand", "add", 0, "JA Fn Brand " + tag);
            int cont = Id(Item(c.GetString(Admin + "GetContinents"), "ContinentName", "JA Fn Continent " + tag), "ContinentID");
            int brand = Id(Item(c.GetString(Admin + "GetBrands"), "BrandName", "JA Fn Brand " + tag), "BrandID");
            int fn = 0;
            // Reads the ID array from GetFunctionAreaData, where area type 1, 2 and 3 pair with
            // continent, brand and level in the assertions. The IDs are ordered as strings, so
            // "2,1" becomes "1,2". Because the lambda reads fn at call time, it sees the ID
            // assigned after the add.
            Func<int, string> areas = type => string.Join(",", Regex.Match(c.GetString(Admin + "GetFunctionAreaData?areaType=" + type + "&functionId=" + fn),
                "\"data\":\\[([\\d,]*)\\]").Groups[1].Value.Split(',').OrderBy(x => x));
            try
            {
                // The function form offers the new continent as a checkbox value.
                Assert.Contains("name=\"ContinentList\" value=\"" + cont + "\"", c.GetString(Admin + "ManageFunctions"));
                var links = new Dictionary<string, string> { { "ContinentList", cont.ToString() }, { "BrandList", brand.ToString() }, { "LevelList", "1,2" } };
                Assert.Contains("added successfully", Save(c, "Function", "add", 0, name, more: links));
                fn = Id(Item(c.GetString(Admin + "GetFunctions"), "FunctionName", name), "FunctionID");
                Assert.Equal(cont.ToString(), areas(1));
                Assert.Equal(brand.ToString(), areas(2));
                Assert.Equal("1,2", areas(3));
                // A continent linked to a function reports HasDependencies true in the admin list.
                Assert.Contains("\"HasDependencies\":true", Item(c.GetString(Admin + "GetContinents"), "ContinentName", "JA Fn Continent " + tag));
                Assert.NotNull(Item(UserFunctions(c, cont, brand, 2), "FunctionName", name));

                Assert.Contains("archived successfully", Save(c, "Function", "archive", fn, name, true));
                // An archived function is no longer offered to users for that continent, brand and
                // level.
                Assert.Null(Item(UserFunctions(c, cont, brand, 2), "FunctionName", name));
                Assert.Contains("unarchived successfully", Save(c, "Function", "unarchive", fn, name, false));

                // The edit replaces the level links with level 1 only. Afterwards the function is
                // offered at level 1 and not at level 2.
                links["LevelList"] = "1";
                Assert.Contains("updated successfully", Save(c, "Function", "edit", fn, renamed, more: links));
                Assert.Equal("1", areas(3));
                Assert.Null(Item(UserFunctions(c, cont, brand, 2), "FunctionName", renamed));
                Assert.NotNull(Item(UserFunctions(c, cont, brand, 1), "FunctionName", renamed));

                Assert.Contains("deleted successfully", Save(c, "Function", "delete", fn, renamed));
                fn = 0;
                Assert.Null(Item(c.GetString(Admin + "GetFunctions"), "FunctionName", renamed));
                // The function's links went with it, so its continent and brand are free to delete.
                Assert.Contains("deleted successfully", Save(c, "Continent", "delete", cont, "x"));
                Assert.Contains("deleted successfully", Save(c, "Brand", "delete", brand, "x"));
                // Zeroes both, so finally skips rows that are already gone.
                cont = brand = 0;
            }
            finally
            {
                // The function is deleted first, because a continent still linked to it cannot be
                // deleted.
                if (fn > 0) Save(c, "Function", "delete", fn, renamed);
                if (cont > 0) Save(c, "Continent", "delete", cont, "x");
                if (brand > 0) Save(c, "Brand", "delete", brand, "x");
            }
        }

        [Fact]
        public void EmptyLongOrDuplicateNamesAreRefused()
        {
            var c = Site.Client();
            // An empty name brings back the form HTML with its validation message rather than a
            // JSON reply.
            var reply = Save(c, "Continent", "add", 0, "");
            Assert.Contains("id=\"jaForm\"", reply);
            Assert.Contains("Continent Name is required", reply);
            // A 101-character name is over the allowed length.
            Assert.Contains("Level title text is too long", Save(c, "Level", "add", 0, new string('L', 101)));
            // The function form comes back with the boxes that were ticked.
            reply = Save(c, "Function", "add", 0, "", more: new Dictionary<string, string> { { "LevelList", "2" } });
            Assert.Contains("Please enter a function description", reply);
            // Assert.Matches treats the text as a pattern; it has no special characters, so it
            // matches literally.
            Assert.Matches("name=\"LevelList\" value=\"2\" checked", reply);

            string name = "JA Dup " + Tag();
            try
            {
                Assert.Contains("\"success\":true,\"message\":\"The Continent was added successfully.\"", Save(c, "Continent", "add", 0, name));
                // The upper-case copy is refused as a duplicate, so the name comparison ignores
                // case.
                Assert.Contains("\"success\":false,\"error\":\"There was a problem adding the Continent.\"", Save(c, "Continent", "add", 0, name.ToUpperInvariant()));
                // A case-insensitive count over the raw list text confirms the name appears
                // exactly once.
                Assert.Single(Regex.Matches(c.GetString(Admin + "GetContinents"), Regex.Escape(name), RegexOptions.IgnoreCase).Cast<Match>());
            }
            finally
            {
                // The ID was never kept, so cleanup finds the row by name and deletes it only if
                // it exists.
                var item = Item(c.GetString(Admin + "GetContinents"), "ContinentName", name);
                if (item != null) Save(c, "Continent", "delete", Id(item, "ContinentID"), name);
            }
        }
    }
}
