/*
 * Serves the admin report pages. For each of five reports, a GET action builds a view model with
 * filter lookups, and a matching POST action validates the submitted model, collects the filter
 * selections and asks ReportsAdminModels for the rows. Every POST action answers with JSON in one
 * of two shapes: { hasErrors, message } on failure or { success, data } on success. The
 * course-count, course-list and associations reports read their multi-select filters straight from
 * Request.Form as comma-separated ids, and they split work areas into a management list and a
 * non-management list. The language passed to lookups and queries comes from the session and falls
 * back to English.
 */
using LorvaVex.Models;
using LorvaVex.Models.Admin;
using LorvaVex.ViewModels.Admin;
using LorvaVex.SharedLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace LorvaVex.Areas.Admin.Controllers
{
    /// <summary>
    /// Declares no fields. The only input shared across actions is the session language read
    /// through _languageId, and each action creates its own model objects for data access.
    /// </summary>
    public class ReportsController : Controller
    {
        /// <summary>
        /// Reads the session on every access, so a language change takes effect on the next
        /// request. When LanguageId is absent, the English enum value is used. Otherwise the stored
        /// object is unboxed to int, so it must have been stored as an int, or the cast throws
        /// InvalidCastException.
        /// </summary>
        private int _languageId
        {
            get
            {
                //Default to English
                if (Session["LanguageId"] == null)
                    return (int)Resources.Languages.English;

                return (int)Session["LanguageId"];
            }
        }

        /// <summary>
        /// Loads the UserLogon Report.
        /// </summary>
        /// <returns></returns>
        public ActionResult UserLogonReport()
        {
            // The page gets the property types list through ViewBag, and its model gets a default
            // date range.
            UserLogonReportViewModel VM = new UserLogonReportViewModel();
            
            //Read property data
            ViewBag.MFTypes = new ReportsAdminModels().GetPropertyTypes();

            //Get the default start date and end date
            VM.StartDate = DateTime.Now.AddMonths(-1);
            // Both dates come from the server's local clock at page load. AddMonths clamps the
            // day, so on 31 March the start becomes the last day of February.
            VM.EndDate = DateTime.Now;

            // The generic load-failure text reaches the view through ViewBag.LoadError rather than
            // through the model.
            ViewBag.LoadError = TextAndLabels.AdminGeneralErrorLoadData;

            // Only the dates and the ViewBag entries are set here; the report data itself is
            // fetched later by the POST action.
            return View(VM);
        }

        /// <summary>
        /// Gets the UserLogon Report.
        /// </summary>
        /// <returns></returns>
        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult GetUserLogonReport(UserLogonReportViewModel model)
        {
            // Checks what the binder recorded for the model. On failure, each error message gets a
            // trailing <br> and all of them go back as a list, which the client can join into one
            // block.
            if (!ModelState.IsValid)
            {
                //collect the errors to send to jquery
                var errors = ModelState.SelectMany(x => x.Value.Errors.Select(y => y.ErrorMessage + "<br>")).ToList();

                return Json(new
                {
                    hasErrors = true,
                    message = errors
                });
            }

            //Default the return value in case the try-catch fails
            int OperationSuccessful = 0;
            // Placeholder only. The try block replaces it with the Json() result, and later only
            // its Data is used.
            JsonResult JsonStreamData = new JsonResult();

            try
            {
                //Return all the qualified data
                JsonStreamData = Json(new ReportsAdminModels().GetUserLogOnReport(model));
                // Set only after both the report query and Json() return, so any exception leaves
                // the flag at 0.
                OperationSuccessful = 1;
            }
            catch(Exception ex)
            {
                // Only the exception message is logged. The client gets the generic load-error
                // text below instead of the details.
                DiagLog.Write("ReportsController.GetUserLogOnReport: " + ex.Message);
            }

            //Return the error, if applicable
            if (OperationSuccessful == 0)
            {
                return Json(new
                {
                    hasErrors = true,
                    message = TextAndLabels.AdminGeneralErrorLoadData
                });
            }
            
            // The rows are unwrapped from the intermediate JsonResult and wrapped again with
            // success = true, so the client sees { success, data }.
            return Json(new
            {
                success = true,
                data = JsonStreamData.Data
            });
        }

        /// <summary>
        /// Loads the Usage Report.
        /// </summary>
        /// <returns></returns>
        public ActionResult UsageReport()
        {
            // Same setup as the logon page: property types, a one-month range ending now, and the
            // load-error text.
            UsageReportViewModel VM = new UsageReportViewModel();
            
            //Read property data
            ViewBag.MFTypes = new ReportsAdminModels().GetPropertyTypes();

            //Get the default start date and end date
            VM.StartDate = DateTime.Now.AddMonths(-1);
            VM.EndDate = DateTime.Now;

            ViewBag.LoadError = TextAndLabels.AdminGeneralErrorLoadData;

            return View(VM);
        }

        /// <summary>
        /// Gets the Usage Report.
        /// </summary>
        /// <returns></returns>
        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult GetUsageReport(UsageReportViewModel model)
        {
            // Same validation reply as the logon report: a list of messages, each ending in <br>.
            if (!ModelState.IsValid)
            {
                //collect the errors to send to jquery
                var errors = ModelState.SelectMany(x => x.Value.Errors.Select(y => y.ErrorMessage + "<br>")).ToList();

                return Json(new
                {
                    hasErrors = true,
                    message = errors
                });
            }

            //Default the return value in case the try-catch fails
            int OperationSuccessful = 0;
            JsonResult JsonStreamData = new JsonResult();

            try
            {
                //Return all the qualified data
                JsonStreamData = Json(new ReportsAdminModels().GetUsageReport(_languageId, model));
                OperationSuccessful = 1;
            }
            catch (Exception ex)
            {
                // On failure the flag stays 0 and the generic error reply below is sent.
                DiagLog.Write("ReportsController.GetUsageReport: " + ex.Message);
            }

            //Return the error, if applicable
            if (OperationSuccessful == 0)
            {
                return Json(new
                {
                    hasErrors = true,
                    message = TextAndLabels.AdminGeneralErrorLoadData
                });
            }

            // Uses Json() directly, so the default serializer length limit applies to this reply.
            return Json(new
            {
                success = true,
                data = JsonStreamData.Data
            });
        }

        /// <summary>
        /// Loads the CourseCount Report.
        /// </summary>
        /// <returns></returns>
        public ActionResult CourseCountReport()
        {
            // All lookups run inside one try. If any of them throws, the error is logged and the
            // view still renders with whatever VM fields were filled before the failure.
            CourseCountReportViewModel VM = new CourseCountReportViewModel();

            try
            {
                //Read property data
                ViewBag.MFTypes = new ReportsAdminModels().GetPropertyTypes();

                //Get the default start date and end date
                VM.StartDate = DateTime.Now.AddMonths(-1);
                VM.EndDate = DateTime.Now;

                //Set the default values
                LearningPlanModels LPModels = new LearningPlanModels();
                // Each list feeds one multi-select filter. GetCourseCountReport reads the chosen
                // ids back from Request.Form under the same key names, not from these properties.
                VM.UserList = new UserModels().GetUsers();
                VM.ContinentList = LPModels.GetContinents(_languageId, true);
                VM.BrandList = LPModels.GetBrands(true);
                VM.LevelList = LPModels.GetLevels(_languageId, true);
                // Passes the same arguments here as on the other report pages that build a work
                // area list.
                VM.WorkareaList = LPModels.GetWorkareas(_languageId, 1, true);
                VM.FunctionList = new FunctionsAdminModels().GetAllFunctions(_languageId);

                // This is the last statement in the try, so LoadError is set only when every
                // lookup above succeeded.
                ViewBag.LoadError = TextAndLabels.AdminGeneralErrorLoadData;
            }
            catch (Exception ex)
            {
                DiagLog.Write("ReportsController.CourseCountReport: " + ex.Message);
            }

            return View(VM);
        }

        /// <summary>
        /// Gets the CourseCount Report.
        /// </summary>
        /// <returns></returns>
        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult GetCourseCountReport(CourseCountReportViewModel model)
        {
            //Remove drop down lists from the validation requirements
            ModelState.Remove("UserList");
            ModelState.Remove("ContinentList");
            ModelState.Remove("BrandList");
            ModelState.Remove("LevelList");
            ModelState.Remove("WorkareaList");
            ModelState.Remove("FunctionList");

            // Runs only after the six list keys are removed above, so whatever the binder recorded
            // for the multi-selects cannot make the model invalid. Their selections are parsed
            // from Request.Form below.
            if (!ModelState.IsValid)
            {
                //collect the errors to send to jquery
                var errors = ModelState.SelectMany(x => x.Value.Errors.Select(y => y.ErrorMessage + "<br>")).ToList();

                return Json(new
                {
                    hasErrors = true,
                    message = errors
                });
            }

            //Default the return value in case the try-catch fails
            int OperationSuccessful = 0;
            JsonResult JsonStreamData = new JsonResult();
            
            //Read the request items and convert to a type collection for filters
            var formData = Request.Form;

            // Each filter starts as an empty list, so the report query always receives non-null
            // lists. A list stays empty when the form omits its key.
            List<int> UserSel = new List<int>();
            List<int> ContinentSel = new List<int>();
            List<int> BrandSel = new List<int>();
            List<int> LevelSel = new List<int>();
            List<int> WorkAreaSel = new List<int>();
            List<int> WorkAreaManagementSel = new List<int>();
            List<int> FunctionSel = new List<int>();

            //Required Dropdown
            if (formData["UserList"] != null)
                UserSel = formData["UserList"].Split(',').Select(x => Convert.ToInt32(x)).ToList();
            // At least one user id is required. For example, UserList = "3,8,15" gives [3, 8, 15],
            // while a missing key leaves the list empty and returns this message before any query
            // runs. Each comma-separated piece must parse as an int, or Convert.ToInt32 throws.
            if (UserSel.Count == 0)
                return Json(new
                {
                    hasErrors = true,
                    message = "One or more users must be selected"
                });

            //Optional Dropdowns
            if (formData["ContinentList"] != null)
                ContinentSel = formData["ContinentList"].Split(',').Select(x => Convert.ToInt32(x)).ToList();
            // The optional filters are parsed the same way, and each stays empty when its key is
            // absent.
            if (formData["BrandList"] != null)
                BrandSel = formData["BrandList"].Split(',').Select(x => Convert.ToInt32(x)).ToList();
            if (formData["LevelList"] != null)
                LevelSel = formData["LevelList"].Split(',').Select(x => Convert.ToInt32(x)).ToList();

            //workareas have a cool trick to them in the UI. Need to split the management ones into a different collection
            if (formData["WorkareaList"] != null)
            {
                // Each entry must have the form id|text, and the text after the '|' picks the
                // bucket. "12|Store Management" lowercases to contain "management", so 12 goes to
                // WorkAreaManagementSel, while "7|Retail" puts 7 in WorkAreaSel.
                foreach (string item in formData["WorkareaList"].Split(',').ToList())
                {
                    string[] workareaParts = item.Split('|');
                    // The test ignores case and matches the word anywhere in the text, not only as
                    // a whole name.
                    if (workareaParts[1].ToLower().Contains("management"))
                        WorkAreaManagementSel.Add(Convert.ToInt32(workareaParts[0]));
                    else
                        WorkAreaSel.Add(Convert.ToInt32(workareaParts[0]));
                }
            }

            if (formData["FunctionList"] != null)
                FunctionSel = formData["FunctionList"].Split(',').Select(x => Convert.ToInt32(x)).ToList();
            
            // The id lists are passed by position in a fixed order: users, continents, brands,
            // levels, work areas, management work areas, functions.
            try
            {
                //Return all the qualified data
                JsonStreamData = Json(new ReportsAdminModels().GetCourseCountReport(_languageId, model, UserSel, 
                    ContinentSel, BrandSel, LevelSel, WorkAreaSel, WorkAreaManagementSel, FunctionSel));
                // Reached only when the query and the Json() wrapping both finish without
                // throwing.
                OperationSuccessful = 1;
            }
            catch (Exception ex)
            {
                DiagLog.Write("ReportsController.GetCourseCountReport: " + ex.Message);
            }

            //Return the error, if applicable
            if (OperationSuccessful == 0)
            {
                return Json(new
                {
                    hasErrors = true,
                    message = TextAndLabels.AdminGeneralErrorLoadData
                });
            }
            

            // Built directly rather than through Json() so that MaxJsonLength can be raised to
            // int.MaxValue. Otherwise the serializer's default length limit could reject a large
            // result. The intermediate JsonResult is never executed, so its limit never applies.
            return new JsonResult
            {
                Data = new
                {
                    success = true,
                    data = JsonStreamData.Data
                },
                MaxJsonLength = int.MaxValue
            };
        }

        /// <summary>
        /// Loads the CourseList Report.
        /// </summary>
        /// <returns></returns>
        public ActionResult CourseListReport()
        {
            // Same page setup as the course count report, with a one-month default range and the
            // same six filter lists.
            CourseListReportViewModel VM = new CourseListReportViewModel();
            
            try
            {
                //Read property data
                ViewBag.MFTypes = new ReportsAdminModels().GetPropertyTypes();

                //Get the default start date and end date
                VM.StartDate = DateTime.Now.AddMonths(-1);
                VM.EndDate = DateTime.Now;

                //Set the default values
                LearningPlanModels LPModels = new LearningPlanModels();
                // The user list is required on the POST side, while the other five lists are
                // optional filters.
                VM.UserList = new UserModels().GetUsers();
                VM.ContinentList = LPModels.GetContinents(_languageId, true);
                VM.BrandList = LPModels.GetBrands(true);
                VM.LevelList = LPModels.GetLevels(_languageId, true);
                VM.WorkareaList = LPModels.GetWorkareas(_languageId, 1, true);
                VM.FunctionList = new FunctionsAdminModels().GetAllFunctions(_languageId);

                ViewBag.LoadError = TextAndLabels.AdminGeneralErrorLoadData;
            }
            catch (Exception ex)
            {
                DiagLog.Write("ReportsController.CourseListReport: " + ex.Message);
            }

            // Returned even when a lookup failed, in which case the lists filled after the failure
            // stay unset.
            return View(VM);
        }

        /// <summary>
        /// Gets the CourseList Report.
        /// </summary>
        /// <returns></returns>
        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult GetCourseListReport(CourseListReportViewModel model)
        {
            //Remove drop down lists from the validation requirements
            ModelState.Remove("UserList");
            ModelState.Remove("ContinentList");
            ModelState.Remove("BrandList");
            ModelState.Remove("LevelList");
            ModelState.Remove("WorkareaList");
            ModelState.Remove("FunctionList");

            // As in the course count action, the six list keys are removed above before this
            // check.
            if (!ModelState.IsValid)
            {
                //collect the errors to send to jquery
                var errors = ModelState.SelectMany(x => x.Value.Errors.Select(y => y.ErrorMessage + "<br>")).ToList();

                return Json(new
                {
                    hasErrors = true,
                    message = errors
                });
            }

            //Default the return value in case the try-catch fails
            int OperationSuccessful = 0;
            JsonResult JsonStreamData = new JsonResult();

            //Read the request items and convert to a type collection for filters
            var formData = Request.Form;

            List<int> UserSel = new List<int>();
            List<int> ContinentSel = new List<int>();
            List<int> BrandSel = new List<int>();
            List<int> LevelSel = new List<int>();
            List<int> WorkAreaSel = new List<int>();
            List<int> WorkAreaManagementSel = new List<int>();
            List<int> FunctionSel = new List<int>();

            //Required Dropdown
            if (formData["UserList"] != null)
                UserSel = formData["UserList"].Split(',').Select(x => Convert.ToInt32(x)).ToList();
            // Same required-user rule: an absent UserList key returns this message before the
            // query runs.
            if (UserSel.Count == 0)
                return Json(new
                {
                    hasErrors = true,
                    message = "One or more users must be selected"
                });

            //Optional Dropdowns
            if (formData["ContinentList"] != null)
                ContinentSel = formData["ContinentList"].Split(',').Select(x => Convert.ToInt32(x)).ToList();
            if (formData["BrandList"] != null)
                BrandSel = formData["BrandList"].Split(',').Select(x => Convert.ToInt32(x)).ToList();
            if (formData["LevelList"] != null)
                LevelSel = formData["LevelList"].Split(',').Select(x => Convert.ToInt32(x)).ToList();

            //workareas have a cool trick to them in the UI. Need to split the management ones into a different collection
            if (formData["WorkareaList"] != null)
            {
                // Same id|text split as the course count report: any text containing "management"
                // in any case sends the id to WorkAreaManagementSel.
                foreach (string item in formData["WorkareaList"].Split(',').ToList())
                {
                    string[] workareaParts = item.Split('|');
                    if (workareaParts[1].ToLower().Contains("management"))
                        WorkAreaManagementSel.Add(Convert.ToInt32(workareaParts[0]));
                    else
                        WorkAreaSel.Add(Convert.ToInt32(workareaParts[0]));
                }
            }

            if (formData["FunctionList"] != null)
                FunctionSel = formData["FunctionList"].Split(',').Select(x => Convert.ToInt32(x)).ToList();

            try
            {
                //Return all the qualified data
                JsonStreamData = Json(new ReportsAdminModels().GetCourseListReport(_languageId, model, UserSel,
                    ContinentSel, BrandSel, LevelSel, WorkAreaSel, WorkAreaManagementSel, FunctionSel));
                OperationSuccessful = 1;
            }
            catch (Exception ex)
            {
                DiagLog.Write("ReportsController.GetCourseListReport: " + ex.Message);
            }

            //Return the error, if applicable
            if (OperationSuccessful == 0)
            {
                return Json(new
                {
                    hasErrors = true,
                    message = TextAndLabels.AdminGeneralErrorLoadData
                });
            }
            
            // Also raises MaxJsonLength to int.MaxValue, so large course lists are not held to the
            // default limit.
            return new JsonResult
            {
                Data = new
                {
                    success = true,
                    data = JsonStreamData.Data
                },
                MaxJsonLength = int.MaxValue
            };
        }
        
        /// <summary>
        /// Loads the Associations Report.
        /// </summary>
        /// <returns></returns>
        public ActionResult AssociationsReport()
        {
            // No user list and no date defaults are set here. The filters are the five lookup
            // lists plus the course title and course id text fields.
            AssociationsReportViewModel VM = new AssociationsReportViewModel();

            try
            {
                //Read property data
                ViewBag.MFTypes = new ReportsAdminModels().GetPropertyTypes();
                
                //Set the default values
                LearningPlanModels LPModels = new LearningPlanModels();
                VM.ContinentList = LPModels.GetContinents(_languageId, true);
                VM.BrandList = LPModels.GetBrands(true);
                VM.LevelList = LPModels.GetLevels(_languageId, true);
                VM.WorkareaList = LPModels.GetWorkareas(_languageId, 1, true);
                VM.FunctionList = new FunctionsAdminModels().GetAllFunctions(_languageId);

                // Set last in the try, so it is present only if every lookup succeeded.
                ViewBag.LoadError = TextAndLabels.AdminGeneralErrorLoadData;
            }
            catch (Exception ex)
            {
                DiagLog.Write("ReportsController.AssociationsReport: " + ex.Message);
            }

            return View(VM);
        }

        /// <summary>
        /// Gets the Associations Report.
        /// </summary>
        /// <returns></returns>
        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult GetAssociationsReport(AssociationsReportViewModel model)
        {
            //Remove drop down lists from the validation requirements
            ModelState.Remove("ContinentList");
            ModelState.Remove("BrandList");
            ModelState.Remove("LevelList");
            ModelState.Remove("WorkareaList");
            ModelState.Remove("FunctionList");

            //clean up inputs to remove any leading or trailing spaces
            model.CourseTitleSearch = model.CourseTitleSearch != null ? model.CourseTitleSearch.Trim() : null;
            // A null field stays null, and a field of only spaces becomes an empty string, which
            // still counts as a search term in the check further down. Trimming changes only the
            // model object; ModelState already holds the values bound from the request.
            model.StartCourseID = model.StartCourseID != null ? model.StartCourseID.Trim() : null;
            model.EndCourseID = model.EndCourseID != null ? model.EndCourseID.Trim() : null;

            // Only these five list keys are removed above; unlike the course reports, there is no
            // UserList key here.
            if (!ModelState.IsValid)
            {
                //collect the errors to send to jquery
                var errors = ModelState.SelectMany(x => x.Value.Errors.Select(y => y.ErrorMessage + "<br>")).ToList();

                return Json(new
                {
                    hasErrors = true,
                    message = errors
                });
            }

            //Default the return value in case the try-catch fails
            int OperationSuccessful = 0;
            JsonResult JsonStreamData = new JsonResult();

            //Read the request items and convert to a type collection for filters
            var formData = Request.Form;

            // No user filter exists for this report, so none of these lists is required on its
            // own.
            List<int> ContinentSel = new List<int>();
            List<int> BrandSel = new List<int>();
            List<int> LevelSel = new List<int>();
            List<int> WorkAreaSel = new List<int>();
            List<int> WorkAreaManagementSel = new List<int>();
            List<int> FunctionSel = new List<int>();

            //Optional Dropdowns
            if (formData["ContinentList"] != null)
                ContinentSel = formData["ContinentList"].Split(',').Select(x => Convert.ToInt32(x)).ToList();
            if (formData["BrandList"] != null)
                BrandSel = formData["BrandList"].Split(',').Select(x => Convert.ToInt32(x)).ToList();
            if (formData["LevelList"] != null)
                LevelSel = formData["LevelList"].Split(',').Select(x => Convert.ToInt32(x)).ToList();

            //workareas have a cool trick to them in the UI. Need to split the management ones into a different collection
            if (formData["WorkareaList"] != null)
            {
                // Same id|text parsing as the other reports: management work areas go to their own
                // list.
                foreach (string item in formData["WorkareaList"].Split(',').ToList())
                {
                    string[] workareaParts = item.Split('|');
                    if (workareaParts[1].ToLower().Contains("management"))
                        WorkAreaManagementSel.Add(Convert.ToInt32(workareaParts[0]));
                    else
                        WorkAreaSel.Add(Convert.ToInt32(workareaParts[0]));
                }
            }

            if (formData["FunctionList"] != null)
                FunctionSel = formData["FunctionList"].Split(',').Select(x => Convert.ToInt32(x)).ToList();

            //Make sure SOMETHING is selected to search on
            if (model.CourseTitleSearch == null && model.StartCourseID == null && model.EndCourseID == null &&
                ContinentSel.Count + BrandSel.Count + LevelSel.Count + WorkAreaSel.Count + WorkAreaManagementSel.Count + FunctionSel.Count == 0)
            {
                // At least one criterion is needed. With all three text fields null and every list
                // empty, the sum is 0 and this message returns. A single brand id or a course
                // title alone is enough to pass.
                return Json(new
                {
                    hasErrors = true,
                    message = "A dropdown item, Course Title, or Starting/Ending Course IDs must be selected"
                });
            }
            
            try
            {
                //Return all the qualified data
                JsonStreamData = Json(new ReportsAdminModels().GetAssociationsReport(_languageId, model,
                    ContinentSel, BrandSel, LevelSel, WorkAreaSel, WorkAreaManagementSel, FunctionSel));
                // Reached only when the query returned rows and Json() wrapped them without
                // throwing.
                OperationSuccessful = 1;
            }
            catch (Exception ex)
            {
                // Only the message is logged, and the client gets the generic load-error reply
                // below.
                DiagLog.Write("ReportsController.GetAssociationsReport: " + ex.Message);
            }

            //Return the error, if applicable
            if (OperationSuccessful == 0)
            {
                return Json(new
                {
                    hasErrors = true,
                    message = TextAndLabels.AdminGeneralErrorLoadData
                });
            }

            // As in the course reports, the length limit is raised so that large association
            // results can serialize.
            return new JsonResult
            {
                Data = new
                {
                    success = true,
                    data = JsonStreamData.Data
                },
                MaxJsonLength = int.MaxValue
            };
        }
    }
}
