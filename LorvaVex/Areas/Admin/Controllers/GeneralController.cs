/*
 * Serves the admin area's pages and JSON endpoints for editing the Build A Learning Plan help
 * text, listing and updating admin users, and sending a test email. Each action creates a model
 * class, calls it inside a try block, logs any exception through DiagLog and turns the outcome
 * into a view or a JSON object. JSON replies set result to true except when the test email send
 * fails, so clients tell success from failure by whether an error or success key is present. Help
 * text is loaded and saved for the language held in session.
 */
using LorvaVex.Models;
using LorvaVex.Models.Admin;
using LorvaVex.SharedLibrary;
using LorvaVex.ViewModels;
using LorvaVex.ViewModels.Admin;
using LorvaVex.ViewModels.Home;
using LorvaVex.ViewModels.LearningPlan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Ganss.Xss;

namespace LorvaVex.Areas.Admin.Controllers
{
    public class GeneralController : Controller
    {
        /// <summary>
        /// Reads the language from session and falls back to the English enum value when none is
        /// stored, so help text reads and writes always target a language.
        /// </summary>
        private int _languageId
        {
            get
            {
                if (Session["LanguageId"] == null)
                {
                    return (int)Resources.Languages.English;
                }
                return (int)Session["LanguageId"];
            }
        }

        #region HelpText

        /// <summary>
        /// Returns an HTML form for editing the content of the Build A Learning Plan help text
        /// </summary>
        /// <returns></returns>
        public ActionResult EditHelpPage()
        {
            // Starts as an empty model so the view still renders if loading throws, with the
            // failure reported through ModelState instead.
            var model = new HelpViewModel();

            try
            {
                var homeModels = new HomeModels();
                model = homeModels.GetHelpPageContent(_languageId);
            }
            catch (Exception ex)
            {
                DiagLog.Write("GeneralController.EditHelpPage: " + ex.Message);
                ModelState.AddModelError("error", TextAndLabels.AdminGeneralErrorLoadData);
            }

            ViewBag.LoadError = TextAndLabels.AdminGeneralErrorLoadData;

            return View(model);
        }

        /// <summary>
        /// Updates the content of the Build A Learning Plan help text
        /// </summary>
        /// <param name="model">The form view model to update a language</param>
        /// <returns>The action result with the update</returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult UpdateHelpPage(HelpViewModel model)
        {
            if (model.HelpText != null) // In case there never was any help text
            {
                // Decoding comes before the script check so encoded markup is caught too: for
                // example &lt;SCRIPT&gt; becomes <SCRIPT>, which lowercases to contain <script and
                // adds an error. Only newline characters are stripped; carriage returns stay.
                model.HelpText = Server.HtmlDecode(model.HelpText).Replace("\n", "");

                //Checking for actual malicious special characters which could be used in an XSS attack
                if (model.HelpText.ToLower().Contains("<script"))
                {
                    // Adding the error does not stop processing; sanitizing below still runs
                    // before ModelState is checked.
                    ModelState.AddModelError("error", "Specific special characters are not allowed");
                }

                //Markup that can run script (event handler attributes, javascript: links) is removed before the text is stored
                model.HelpText = new HtmlSanitizer().Sanitize(model.HelpText);
            }

            // Any recorded error, including the script check, ends the request here, so the
            // sanitized text is not saved and the collected messages are returned instead.
            if (!ModelState.IsValid)
            {
                var errorList = ModelState.Values.SelectMany(m => m.Errors)
                    .Select(e => e.ErrorMessage)
                    .ToList();

                return Json(new
                {
                    result = true,
                    error = errorList
                });
            }

            var helpEdited = 0;

            try
            {
                var adminModels = new GeneralAdminModels();
                helpEdited = adminModels.UpdateHelpPageContent(_languageId, model);
            }
            catch (Exception ex)
            {
                DiagLog.Write("GeneralController.UpdateHelpPage: " + ex.Message);
            }

            // Zero covers both a zero return from the update and an exception logged above, so
            // both give the same error reply.
            if (helpEdited == 0)
            {
                return Json(new
                {
                    result = true,
                    error = "There was a problem saving the content"
                });
            }
            else
            {
                return Json(new
                {
                    result = true,
                    success = "The content was saved successfully"
                });

            }
        }

        #endregion //HelpText

        #region Users

        public ActionResult ManageAdmins()
        {
            return View();
        }

        /// <summary>
        /// Used to get a list of users
        /// </summary>
        /// <returns></returns>
        public JsonResult GetUsers()
        {
            var usersList = new List<UserViewModel>();
            try
            {
                var usersModels = new UserModels();
                usersList = usersModels.GetUsers();
            }
            catch (Exception ex)
            {
                DiagLog.Write("GeneralController.GetUsers: " + ex.Message);
                // On failure the reply is an object with an error key rather than an array of
                // users, so callers must check its shape. AllowGet is needed because MVC refuses
                // JSON results for GET requests otherwise.
                return Json(new
                {
                    result = true,
                    error = "There was a problem getting the users"
                }, JsonRequestBehavior.AllowGet);
            }

            return Json(usersList, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Used to save any changes to an admin user
        /// </summary>
        /// <param name="model">The view model for a user</param>
        /// <returns>Boolean, true if success, false if error, plus a message</returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult SaveAdminUserChanges(UserViewModel model)
        {
            if (!ModelState.IsValid)
            {
                // Invalid input returns the edit partial with its validation messages as HTML,
                // while every other path through this action returns JSON.
                return PartialView("_EditAdminUser", model);
            }

            var changedUser = 0;

            try
            {
                var usersModels = new UserModels();
                changedUser = usersModels.UpdateAdminUser(model);
            }
            catch (Exception ex)
            {
                DiagLog.Write("GeneralController.SaveAdminUserChanges: " + ex.Message);
            }

            // A zero return from UpdateAdminUser and a logged exception give the same error reply.
            if (changedUser == 0)
            {
                return Json(new
                {
                    result = true,
                    error = "There was a problem updating the user"
                });
            }
            else
            {
                return Json(new
                {
                    result = true,
                    success = "The user was updated successfully"
                });

            }
        }

        #endregion //Users

        #region Testing

        public ActionResult TestEmail()
        {
            //Just to get the email address
            var model = new UserSelectionsViewModel();

            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult SendTestEmail(UserSelectionsViewModel model)
        {
            //Remove the validation for entries which are not required
            ModelState.Remove("FullName");

            if (!ModelState.IsValid)
            {
                // Collects every validation message so the client can show them together; result
                // stays true, so the error key marks the failure.
                var errorList = ModelState.Values.SelectMany(m => m.Errors).Select(e => e.ErrorMessage).ToList();

                return Json(new
                {
                    result = true,
                    error = errorList
                });
            }

            try
            {
                var emailAddress = model.Email.EmailAddress;

                // The body's img tag points to content id MILDLogo rather than a URL, and the
                // logo's file path is passed to SendEmail alongside it.
                var path = Server.MapPath("~/images/LD_email_logo.png");
                var emailBody =
                    "<html><body><div style='font-family: Arial, sans-serif; text-align: center'><img src=\"cid:MILDLogo\" /><br /><br />This is a test email sent from the Renmevik <strong>Build A Learning Plan</strong> system.<br /><br />Renmevik L + D Team</div></body></html>";

                var exportModel = new ExportModels();
                exportModel.SendEmail(emailAddress, "Renmevik Test Email", emailBody, "", path);

            }
            catch (Exception ex)
            {
                DiagLog.Write("GeneralController.SendTestEmail: " + ex.Message);

                // Unlike the other actions, this failure reply sets result to false.
                return Json(new
                {
                    result = false,
                    error = "There was a problem submitting the test email"
                });
            }

            return Json(new
            {
                result = true,
                success = "The test email was submitted"
            });
        }

        #endregion //Testing
    }
}
