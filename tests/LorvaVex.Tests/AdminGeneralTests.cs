/*
 * These tests drive the running site through clients from Site.Client and check the admin area:
 * the start page and the redirect of non-administrators, saving the help text, saving a user's
 * admin flag, and the test e-mail. Names made with Unique keep each run's data apart from earlier
 * runs. Each test that changes stored data puts it back or deletes it in a finally block, so a
 * failed assertion leaves nothing behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using LorvaVex.DataLayer;
using LorvaVex.Models;
using LorvaVex.Models.Admin;
using LorvaVex.ViewModels.Home;
using Xunit;

namespace LorvaVex.Tests
{
    /// <summary>Admin start page and General: help text, admin users, test e-mail.</summary>
    public class AdminGeneralTests
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so this is eight hex characters.
        /// </summary>
        static string Unique() { return Guid.NewGuid().ToString("N").Substring(0, 8); }

        [Fact]
        public void StartPageLinksEveryAdminPageAndSendsNonAdministratorsHome()
        {
            // This client signs in while debugadmin is still an administrator, and it is used
            // again at the end.
            var admin = Site.Client();
            var page = admin.GetString("Admin/Home/Index");
            foreach (var path in new[] { "General/EditHelpPage", "General/ManageAdmins", "General/TestEmail",
                "JobAreas/ManageContinents", "JobAreas/ManageBrands", "JobAreas/ManageLevels", "JobAreas/ManageWorkareas",
                "JobAreas/ManageFunctions", "Courses/ManageCourses", "Reports/UserLogonReport", "Reports/UsageReport",
                "Reports/CourseCountReport", "Reports/CourseListReport", "Reports/AssociationsReport" })
                Assert.Contains("href=\"/Admin/" + path + "\"", page);
            Assert.Contains("href=\"/\"", page);

            // debugadmin signs in as a non-administrator only while its flag is off; restored at once.
            var users = new UserModels();
            var debugAdmin = users.GetUser("debugadmin");
            // The test needs the debugadmin user to exist already; an id of 0 or less would mean
            // it was not found.
            Assert.True(debugAdmin.UserID > 0);
            System.Net.Http.HttpClient user;
            try
            {
                debugAdmin.IsAdmin = false;
                users.UpdateAdminUser(debugAdmin);
                // The client must be made inside the try, since signing in is what sees IsAdmin
                // false. The requests below run only after the flag is set back to true, so the
                // redirects show that the status at sign-in is what counts.
                user = Site.Client();
            }
            finally
            {
                debugAdmin.IsAdmin = true;
                users.UpdateAdminUser(debugAdmin);
            }
            foreach (var path in new[] { "Admin/Home/Index", "Admin/General/GetUsers" })
            {
                var response = user.GetAsync(path).Result;
                // HttpClient follows the redirect, so RequestUri is the final page, not the one
                // asked for.
                Assert.Equal("/Home/Index", response.RequestMessage.RequestUri.AbsolutePath);
            }
            // The session of the client made before the change still reaches the admin page.
            Assert.Equal("/Admin/Home/Index", admin.GetAsync("Admin/Home/Index").Result.RequestMessage.RequestUri.AbsolutePath);
        }

        [Fact]
        public void SavedHelpTextIsShownOnHelpPageAndScriptIsRefused()
        {
            // The stored text is kept so that the finally block can put it back.
            var original = new HomeModels().GetHelpPageContent(1);
            var admin = Site.Client();
            var marker = "Help text " + Unique();
            try
            {
                // The page posts the text HTML-encoded; the action decodes it.
                var reply = admin.PostString("Admin/General/UpdateHelpPage",
                    new Dictionary<string, string> { { "HelpText", "&lt;p&gt;" + marker + "&lt;/p&gt;" } }, "Admin/General/EditHelpPage");
                Assert.Contains("The content was saved successfully", reply);
                Assert.Contains(marker, admin.GetString("Home/Help"));
                Assert.Contains(marker, admin.GetString("Admin/General/EditHelpPage"));

                reply = admin.PostString("Admin/General/UpdateHelpPage",
                    new Dictionary<string, string> { { "HelpText", "&lt;p&gt;x&lt;/p&gt;&lt;SCRIPT&gt;alert(1)&lt;/script&gt;" } }, "Admin/General/EditHelpPage");
                // The tag is refused in mixed case (SCRIPT ... /script), and the message comes
                // back instead of a save.
                Assert.Contains("Specific special characters are not allowed", reply);
                // Other markup that runs script is removed before the text is stored.
                reply = admin.PostString("Admin/General/UpdateHelpPage",
                    new Dictionary<string, string> { { "HelpText", "&lt;p&gt;" + marker + "&lt;img src=x onerror=alert(1)&gt;&lt;/p&gt;" } }, "Admin/General/EditHelpPage");
                Assert.Contains("The content was saved successfully", reply);
                // The onerror attribute is gone and src is quoted, which shows the stored text is
                // rewritten markup, not the posted string.
                Assert.Contains("<p>" + marker + "<img src=\"x\"></p>", admin.GetString("Home/Help"));
                reply = admin.PostString("Admin/General/UpdateHelpPage",
                    new Dictionary<string, string> { { "HelpText", "" } }, "Admin/General/EditHelpPage");
                Assert.Contains("The Help Page content is required", reply);
                // The empty post stored nothing, so the last saved marker is still shown.
                Assert.Contains(marker, admin.GetString("Home/Help"));
            }
            finally
            {
                // Nothing is restored when no help text was stored before the test.
                if (original.HelpText != null)
                    new GeneralAdminModels().UpdateHelpPageContent(1, original);
            }
        }

        [Fact]
        public void AdminFlagSavedIsWhatGetUsersReturns()
        {
            var eid = "t5-" + Unique();
            var users = new UserModels();
            users.InsertUser(new UserViewModel { EID = eid });
            try
            {
                var id = users.GetUser(eid).UserID;
                var admin = Site.Client();
                const string Page = "Admin/General/ManageAdmins";
                // The loop ends on false, so the check after the post without a token would catch
                // a change back to true.
                foreach (var flag in new[] { "true", "false" })
                {
                    var reply = admin.PostString("Admin/General/SaveAdminUserChanges", new Dictionary<string, string>
                        { { "UserID", id.ToString() }, { "EID", eid }, { "IsAdmin", flag }, { "ManagedFranchised", "2" } }, Page);
                    Assert.Contains("The user was updated successfully", reply);
                    var json = admin.GetString("Admin/General/GetUsers");
                    // This match needs EID and IsAdmin to sit next to each other, in that order,
                    // in the JSON.
                    Assert.Contains("\"EID\":\"" + eid + "\",\"IsAdmin\":" + flag, json);
                }

                // A post without the page's anti-forgery token changes nothing.
                admin.Post("Admin/General/SaveAdminUserChanges", new Dictionary<string, string>
                    { { "UserID", id.ToString() }, { "EID", eid }, { "IsAdmin", "true" }, { "ManagedFranchised", "2" } });
                Assert.False(users.GetUser(eid).IsAdmin);

                // An unknown user is an error; a user that does not bind comes back in the edit form.
                var unknown = admin.PostString("Admin/General/SaveAdminUserChanges",
                    new Dictionary<string, string> { { "UserID", "-1" }, { "IsAdmin", "true" } }, Page);
                Assert.Contains("There was a problem updating the user", unknown);
                var invalid = admin.PostString("Admin/General/SaveAdminUserChanges",
                    new Dictionary<string, string> { { "UserID", "abc" }, { "EID", eid }, { "IsAdmin", "true" } }, Page);
                // "abc" cannot bind to the numeric UserID, so the form comes back with a model
                // error.
                Assert.Contains("class=\"admin-user-form\"", invalid);
                Assert.Contains("is not valid for UserID", invalid);
                Assert.False(users.GetUser(eid).IsAdmin);
            }
            finally
            {
                using (var db = new RenmevikLPTEntities())
                {
                    // Removal goes by EID, so the row is deleted even when the test fails before
                    // its id is read.
                    db.Users.RemoveRange(db.Users.Where(u => u.EID == eid));
                    db.SaveChanges();
                }
            }
        }

        [Fact]
        public void TestEmailReachesReceiverAndInvalidAddressIsRefused()
        {
            // A message that cannot be built is dropped on its pool thread without ending the process.
            new ExportModels().SendEmail("", "Renmevik Test Email", "<p>x</p>");
            var admin = Site.Client();
            var address = "t5-" + Unique() + "@example.com";
            var reply = admin.PostString("Admin/General/SendTestEmail",
                new Dictionary<string, string> { { "Email.EmailAddress", address } }, "Admin/General/TestEmail");
            Assert.Contains("The test email was submitted", reply);

            var log = Environment.GetEnvironmentVariable("LORVAVEX_MAIL_LOG") ?? "/tmp/lorvavex-mail-2525.log";
            var received = false;
            // The log is checked every 500 ms up to 40 times, so the message has about 20 seconds
            // to arrive.
            for (var i = 0; i < 40 && !received; i++)
            {
                Thread.Sleep(500);
                // The multiline pattern needs a whole To: line with exactly this address; \s* lets
                // a trailing \r through.
                received = File.Exists(log) && Regex.IsMatch(File.ReadAllText(log), "^To: " + Regex.Escape(address) + "\\s*$", RegexOptions.Multiline);
            }
            Assert.True(received, "no message to " + address + " in " + log);

            var cases = new Dictionary<string, string> { { "not-an-address", "Email address format is not valid" }, { "", "Email address is required" } };
            foreach (var c in cases)
            {
                reply = admin.PostString("Admin/General/SendTestEmail",
                    new Dictionary<string, string> { { "Email.EmailAddress", c.Key } }, "Admin/General/TestEmail");
                Assert.Contains(c.Value, reply);
                // A refused address must not also produce the success text.
                Assert.DoesNotContain("submitted", reply);
            }
        }
    }
}
