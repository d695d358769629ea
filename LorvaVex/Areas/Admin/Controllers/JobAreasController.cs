/*
 * Handles the admin screens that maintain five lookup types: continents, brands, levels, work
 * areas and functions. Each type has a Manage action that renders the page, a Get action that
 * returns its list as JSON for the page's script, and a POST Save action. Each Save action
 * validates the posted model, dispatches on an action string to the matching admin model, and
 * turns the integer result into a JSON success or error message. The request's language comes from
 * session. The `_actionText` and `_result` fields carry state from the dispatch switch to
 * `ResultMessage`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

using LorvaVex.SharedLibrary;
using static LorvaVex.SharedLibrary.Resources;

using LorvaVex.Models.Admin;
using LorvaVex.ViewModels.Admin;
using LorvaVex.ViewModels.LearningPlan;

namespace LorvaVex.Areas.Admin.Controllers
{
    public class JobAreasController : Controller
    {

        #region Private Properties

        /// <summary>
        /// Message wording for the reply; each Save case overwrites it. If the action string
        /// matches no case, this default "Updated" text is what `ResultMessage` reports.
        /// </summary>
        private string[] _actionText = ActionText.Updated;
        /// <summary>
        /// Starts at 0, so if no case runs, or a model call throws before assigning,
        /// `ResultMessage` reports failure.
        /// </summary>
        private int _result;

        /// <summary>
        /// Falls back to English when the session has no LanguageId. When the value is present, it
        /// must be stored as a boxed int, because the unboxing cast throws for any other type.
        /// </summary>
        private int _languageId
        {
            get { return (Session["LanguageId"] == null) ? (int)Languages.English : (int)Session["LanguageId"]; }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Zero means failure and any other value, negative included, means success. The two
        /// message formats put the entity and the action word in opposite orders, using
        /// `actionText[0]` for the error and `actionText[1]` for the success text, so every
        /// `ActionText` array needs at least two entries.
        /// </summary>
        private JsonResult ResultMessage(int result, string[] actionText, string jobArea)
        {
            if (result == 0) return Json(new { success = false, error = string.Format(TextAndLabels.AdminJobAreasUpdateError, actionText[0], jobArea) });
            else return Json(new { success = true, message = string.Format(TextAndLabels.AdminJobAreasUpdateSuccess, jobArea, actionText[1]) });
        }

        #endregion

        #region Continent Methods

        public ActionResult ManageContinents()
        {
            // The view only gets the error text to show if its own data call fails; the list
            // itself is fetched later through `GetContinents`.
            ViewBag.LoadError = TextAndLabels.AdminGeneralErrorLoadData;
            return View();
        }


        #region Database Methods
        public ActionResult GetContinents()
        {
            AllContinentsViewModel model = new AllContinentsViewModel();
            // If loading throws, the JSON carries whatever `ContinentList` the new view model
            // starts with. The model-state error added below does not appear in the JSON reply.
            try
            {
                model.ContinentList = new Models.LearningPlanModels().GetContinents(_languageId, true);
            }
            catch (Exception ex)
            {
                DiagLog.Write("JobAreasController.GetContinents: " + ex.Message);
                ModelState.AddModelError("error", TextAndLabels.AdminGeneralErrorLoadData);
            }
            return Json(model.ContinentList, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult SaveContinentChanges(AllContinentsViewModel model, string action)
        {
            // Archived is not posted by the edit form, so its entry is dropped to keep it from
            // failing validation.
            ModelState.Remove("Continent.Archived");
            // A new continent has no ID yet, so the ID's validation entry is removed only for
            // adds.
            if (action == "add") ModelState.Remove("Continent.ContinentID");

            #region Validation Errors
            // On invalid input the reply is the form's HTML partial with its errors, not JSON, so
            // the caller must handle both reply shapes.
            if (!ModelState.IsValid) return PartialView("_AddEditContinent", model);
            #endregion

            try
            {
                switch (action)
                {
                    case "add":
                        _actionText = ActionText.Added;
                        _result = new ContinentsAdminModels().InsertContinent(_languageId, model.Continent);
                        break;

                    case "edit":
                        _actionText = ActionText.Updated;
                        _result = new ContinentsAdminModels().UpdateContinent(_languageId, model.Continent);
                        break;

                    case "delete":
                        _actionText = ActionText.Deleted;
                        _result = new ContinentsAdminModels().DeleteContinent(_languageId, model.Continent);
                        break;

                    case "archive":
                        _actionText = ActionText.Archived;
                        _result = new ContinentsAdminModels().ArchiveContinent(_languageId, model.Continent);
                        break;

                    // Archive and unarchive call the same model method; only the message wording
                    // differs between them here.
                    case "unarchive":
                        _actionText = ActionText.Unarchived;
                        _result = new ContinentsAdminModels().ArchiveContinent(_languageId, model.Continent);
                        break;
                }
            }
            catch (Exception ex)
            {
                DiagLog.Write("JobAreasController.SaveContinentChanges: " + ex.Message);
            }
            return ResultMessage(_result, _actionText, "Continent");
        }
        #endregion
        #endregion


        #region Brand Methods

        public ActionResult ManageBrands()
        {
            // Same pattern as continents: the page loads, then fetches its list from `GetBrands`.
            ViewBag.LoadError = TextAndLabels.AdminGeneralErrorLoadData;
            return View();
        }


        #region Database Methods
        public JsonResult GetBrands()
        {
            AllBrandsViewModel model = new AllBrandsViewModel();
            try
            {
                // Unlike the other lookups, brands are fetched without a language ID.
                model.BrandList = new Models.LearningPlanModels().GetBrands(true);
            }
            catch (Exception ex)
            {
                DiagLog.Write("JobAreasController.GetBrands: " + ex.Message);
                ModelState.AddModelError("error", TextAndLabels.AdminGeneralErrorLoadData);
            }
            return Json(model.BrandList, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult SaveBrandChanges(AllBrandsViewModel model, string action)
        {
            // Drops the Archived entry, and the ID entry on add, for the same reasons as the
            // continent save.
            ModelState.Remove("Brand.Archived");
            if (action == "add") ModelState.Remove("Brand.BrandID");

            #region Validation Errors
            // Invalid input returns the brand form partial instead of a JSON message.
            if (!ModelState.IsValid) return PartialView("_AddEditBrand", model);
            #endregion

            try
            {
                switch (action)
                {
                    case "add":
                        _actionText = ActionText.Added;
                        _result = new BrandsAdminModels().InsertBrand(_languageId, model.Brand);
                        break;

                    case "edit":
                        _actionText = ActionText.Updated;
                        _result = new BrandsAdminModels().UpdateBrand(_languageId, model.Brand);
                        break;

                    case "delete":
                        _actionText = ActionText.Deleted;
                        _result = new BrandsAdminModels().DeleteBrand(_languageId, model.Brand);
                        break;

                    case "archive":
                        _actionText = ActionText.Archived;
                        _result = new BrandsAdminModels().ArchiveBrand(_languageId, model.Brand);
                        break;

                    // Shares `ArchiveBrand` with the archive case; the two cases differ only in
                    // the reported action text.
                    case "unarchive":
                        _actionText = ActionText.Unarchived;
                        _result = new BrandsAdminModels().ArchiveBrand(_languageId, model.Brand);
                        break;
                }
            }
            catch (Exception ex)
            {
                DiagLog.Write("JobAreasController.SaveBrandChanges: " + ex.Message);
            }
            // A 0 result, from the model, an exception, or an unknown action, yields the error
            // message naming "Brand".
            return ResultMessage(_result, _actionText, "Brand");
        }
        #endregion
        #endregion


        #region Level Methods

        public ActionResult ManageLevels()
        {
            ViewBag.LoadError = TextAndLabels.AdminGeneralErrorLoadData;
            return View();
        }


        #region Database Methods
        public JsonResult GetLevels()
        {
            AllLevelsViewModel model = new AllLevelsViewModel();
            try
            {
                model.LevelList = new Models.LearningPlanModels().GetLevels(_languageId, true);
                // Removes the fourth and fifth levels (indices 3 and 4) from the list sent to this
                // page. For example, with six levels, the entries at indices 0, 1, 2 and 5 remain.
                // A list with fewer than five entries makes `RemoveRange` throw, and the handler
                // below logs it.
                model.LevelList.RemoveRange(3, 2);
            }
            catch (Exception ex)
            {
                DiagLog.Write("JobAreasController.GetLevels: " + ex.Message);
                ModelState.AddModelError("error", TextAndLabels.AdminGeneralErrorLoadData);
            }
            return Json(model.LevelList, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Level saves follow the same validate, dispatch and report sequence as the other Save
        /// actions.
        /// </summary>
        [HttpPost]
        public ActionResult SaveLevelChanges(AllLevelsViewModel model, string action)
        {
            ModelState.Remove("Level.Archived");
            if (action == "add") ModelState.Remove("Level.LevelID");

            #region Validation Errors
            // Returns the level form partial with its validation messages when the model is
            // invalid.
            if (!ModelState.IsValid) return PartialView("_AddEditLevel", model);
            #endregion


            try
            {
                switch (action)
                {
                    case "add":
                        _actionText = ActionText.Added;
                        _result = new LevelsAdminModels().InsertLevel(_languageId, model.Level);
                        break;

                    case "edit":
                        _actionText = ActionText.Updated;
                        _result = new LevelsAdminModels().UpdateLevel(_languageId, model.Level);
                        break;

                    case "delete":
                        _actionText = ActionText.Deleted;
                        _result = new LevelsAdminModels().DeleteLevel(_languageId, model.Level);
                        break;

                    case "archive":
                        _actionText = ActionText.Archived;
                        _result = new LevelsAdminModels().ArchiveLevel(_languageId, model.Level);
                        break;

                    // Unarchive reuses `ArchiveLevel`; only the action text differs from the
                    // archive case.
                    case "unarchive":
                        _actionText = ActionText.Unarchived;
                        _result = new LevelsAdminModels().ArchiveLevel(_languageId, model.Level);
                        break;
                }
            }
            catch (Exception ex)
            {
                DiagLog.Write("JobAreasController.SaveLevelChanges: " + ex.Message);
            }
            return ResultMessage(_result, _actionText, "Level");
        }
        #endregion
        #endregion


        #region Workarea Methods

        public ActionResult ManageWorkareas()
        {
            ViewBag.LoadError = TextAndLabels.AdminGeneralErrorLoadData;
            return View();
        }


        #region Database Methods
        /// <summary>
        /// `level` defaults to 0 when the query string omits it. It filters only the work area list
        /// in the reply, not the type list built below.
        /// </summary>
        public JsonResult GetWorkareas(int level = 0)
        {
            AllWorkareasViewModel model = new AllWorkareasViewModel();
            try
            {
                // This first fetch, always with level 1, only serves to collect the work area
                // types for the type list.
                model.WorkareaList = new Models.LearningPlanModels().GetWorkareas(_languageId, 1, true);

                // `GroupBy` already yields one group per distinct `WorkareaType`. Each key becomes
                // one entry in the type list.
                var list = model.WorkareaList.GroupBy(x => x.WorkareaType).Distinct();
                // A type whose name contains "management" in any letter case gets ID 1, and every
                // other type gets 0. Ordering by that ID puts non-management types first. For
                // example, keys "Store" and "Area Management" come out as Store (0) then Area
                // Management (1). A null type name throws on `ToLower` and is logged below.
                model.LevelList = list.Select(x => new LevelViewModel
                { 
                    LevelID = x.Key.ToLower().Contains("management") ? 1 : 0, 
                    LevelName = x.Key 
                }).OrderBy(y => y.LevelID).ToList();

                // Replaces the list with the work areas for the requested level. `LevelList` keeps
                // the type list built from the level 1 fetch.
                model.WorkareaList = new Models.LearningPlanModels().GetWorkareas(_languageId, level, true);
            }
            catch (Exception ex)
            {
                DiagLog.Write("JobAreasController.GetWorkareas: " + ex.Message);
                ModelState.AddModelError("error", TextAndLabels.AdminGeneralErrorLoadData);
            }
            // Unlike the other Get actions, this returns the whole view model, so the client reads
            // both `WorkareaList` and `LevelList`.
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult SaveWorkareaChanges(AllWorkareasViewModel model, string action)
        {
            // Same validation-entry removals as the other saves, for the Workarea prefix.
            ModelState.Remove("Workarea.Archived");
            if (action == "add") ModelState.Remove("Workarea.WorkareaID");

            #region Validation Errors
            if (!ModelState.IsValid) return PartialView("_AddEditWorkarea", model);
            #endregion

            try
            {
                switch (action)
                {
                    case "add":
                        _actionText = ActionText.Added;
                        _result = new WorkareasAdminModels().InsertWorkarea(_languageId, model.Workarea);
                        break;

                    case "edit":
                        _actionText = ActionText.Updated;
                        _result = new WorkareasAdminModels().UpdateWorkarea(_languageId, model.Workarea);
                        break;

                    case "delete":
                        _actionText = ActionText.Deleted;
                        _result = new WorkareasAdminModels().DeleteWorkarea(_languageId, model.Workarea);
                        break;

                    case "archive":
                        _actionText = ActionText.Archived;
                        _result = new WorkareasAdminModels().ArchiveWorkarea(_languageId, model.Workarea);
                        break;

                    case "unarchive":
                        _actionText = ActionText.Unarchived;
                        _result = new WorkareasAdminModels().ArchiveWorkarea(_languageId, model.Workarea);
                        break;
                }
            }
            catch (Exception ex)
            {
                DiagLog.Write("JobAreasController.SaveWorkareaChanges: " + ex.Message);
            }
            // The display name "Work Area" is inserted into both the success and error formats.
            return ResultMessage(_result, _actionText, "Work Area");
        }
        #endregion
        #endregion


        #region Function Methods

        /// <summary>
        /// Unlike the other Manage actions, this one passes a model to the view. The model holds
        /// continent, brand and level lists for selecting a function's areas. The level list here
        /// keeps all entries, unlike `GetLevels`.
        /// </summary>
        public ActionResult ManageFunctions()
        {
            AllFunctionsViewModel model = new AllFunctionsViewModel();
            try
            {
                model.ContinentList = new Models.LearningPlanModels().GetContinents(_languageId, true);
                model.BrandList = new Models.LearningPlanModels().GetBrands(true);
                model.LevelList = new Models.LearningPlanModels().GetLevels(_languageId, true);
            }
            catch (Exception ex)
            {
                DiagLog.Write("JobAreasController.ManageFunctions: " + ex.Message);
                ModelState.AddModelError("error", TextAndLabels.AdminGeneralErrorLoadData);
            }

            ViewBag.LoadError = TextAndLabels.AdminGeneralErrorLoadData;
            return View(model);
        }

        #region Database Methods
        public JsonResult GetFunctions()
        {
            AllFunctionsViewModel model = new AllFunctionsViewModel();
            try
            {
                // Functions come from the functions admin model, not from `LearningPlanModels`.
                model.FunctionList = new FunctionsAdminModels().GetAllFunctions(_languageId);
            }
            catch (Exception ex)
            {
                DiagLog.Write("JobAreasController.GetFunctions: " + ex.Message);
                ModelState.AddModelError("error", TextAndLabels.AdminGeneralErrorLoadData);
            }
            return Json(model, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Returns the IDs linked to one function for the area kind selected by `areaType`. The
        /// integer is cast to `JobAreas` without a range check.
        /// </summary>
        public JsonResult GetFunctionAreaData(int areaType, int functionId)
        {
            List<int> response = new List<int>();
            try
            {
                response = new FunctionsAdminModels().GetFunctionAreaData(_languageId, (JobAreas)areaType, functionId);
            }
            catch (Exception ex)
            {
                DiagLog.Write("JobAreasController.GetFunctionAreaData: " + ex.Message);
                // This action wraps its data in a success flag, and on failure it returns an error
                // message instead of an empty list.
                return Json(new { success = false, error = TextAndLabels.AdminGeneralErrorLoadData }, JsonRequestBehavior.AllowGet);
            }
            return Json(new { success = true, data = response }, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult SaveFunctionChanges(AllFunctionsViewModel model, string action)
        {
            // Removes the same validation entries as the other saves, under the Function prefix.
            ModelState.Remove("Function.Archived");
            if (action == "add") ModelState.Remove("Function.FunctionID");

            #region Validation Errors
            // Only the function name's errors block the save; other invalid fields pass through.
            // The entry must exist in model state, so the posted form has to include
            // Function.FunctionName.
            if (ModelState["Function.FunctionName"].Errors.Count > 0)
            {
                // The partial's selectors need the three lookup lists again, because they are not
                // posted back with the form.
                model.ContinentList = new Models.LearningPlanModels().GetContinents(_languageId, true);
                model.BrandList = new Models.LearningPlanModels().GetBrands(true);
                model.LevelList = new Models.LearningPlanModels().GetLevels(_languageId, true);

                return PartialView("_AddEditFunction", model);
            }
            #endregion

            try
            {
                var form = Request.Form;
                List<int> continentList = new List<int>();
                List<int> brandList = new List<int>();
                List<int> levelList = new List<int>();

                // Area lists are read only for add and edit; delete and archive pass only the
                // function itself.
                if (action == "add" || action == "edit")
                {
                    // Each list arrives as comma-separated IDs, for example "2,5,7" becomes [2, 5,
                    // 7]. A missing field leaves an empty list. An empty or non-numeric entry
                    // makes `Convert.ToInt32` throw, and the save is then reported as failed.
                    if (form["ContinentList"] != null) continentList = form["ContinentList"].Split(',').Select(x => Convert.ToInt32(x)).ToList();
                    if (form["BrandList"] != null) brandList = form["BrandList"].Split(',').Select(x => Convert.ToInt32(x)).ToList();
                    if (form["LevelList"] != null) levelList = form["LevelList"].Split(',').Select(x => Convert.ToInt32(x)).ToList();
                }

                switch (action)
                {
                    case "add":
                        _actionText = ActionText.Added;
                        _result = new FunctionsAdminModels().InsertFunction(_languageId, model.Function, continentList, brandList, levelList);
                        break;

                    case "edit":
                        _actionText = ActionText.Updated;
                        _result = new FunctionsAdminModels().UpdateFunction(_languageId, model.Function, continentList, brandList, levelList);
                        break;

                    case "delete":
                        _actionText = ActionText.Deleted;
                        _result = new FunctionsAdminModels().DeleteFunction(_languageId, model.Function);
                        break;

                    case "archive":
                        _actionText = ActionText.Archived;
                        _result = new FunctionsAdminModels().ArchiveFunction(_languageId, model.Function);
                        break;

                    // Uses `ArchiveFunction` just like the archive case; only the reported wording
                    // differs.
                    case "unarchive":
                        _actionText = ActionText.Unarchived;
                        _result = new FunctionsAdminModels().ArchiveFunction(_languageId, model.Function);
                        break;
                }
            }
            catch (Exception ex)
            {
                DiagLog.Write("JobAreasController.SaveFunctionChanges: " + ex.Message);
            }
            // As with the other saves, a 0 result from any cause produces the error message, here
            // naming "Function".
            return ResultMessage(_result, _actionText, "Function");
        }
        #endregion
        #endregion

    }
}
