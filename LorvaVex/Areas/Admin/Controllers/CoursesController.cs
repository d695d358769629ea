/*
 * Serves the admin course-management screen and the AJAX calls it makes. ManageCourses fills the
 * dropdown lists for the view. GetCourses reads search criteria from the bound model and from raw
 * form fields, and requires at least one criterion. GetCourseMapping and GetFunctionsByCategory
 * return lookup data. SaveCourseChanges normalizes timing fields by ownership type and checks the
 * mapping selections for add and edit before calling the model layer. Each endpoint tracks success
 * with rtnVal, logs caught exceptions through DiagLog, and answers with JSON carrying either
 * error/vErrors or success.
 */
using LorvaVex.Models.Admin;
using LorvaVex.SharedLibrary;
using static LorvaVex.SharedLibrary.Resources;
using LorvaVex.ViewModels.Admin;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using LorvaVex.Models;

namespace LorvaVex.Areas.Admin.Controllers
{
    public class CoursesController : Controller
    {
        /// <summary>
        /// Read from Session on every access and falling back to English when no language is
        /// stored; every model call in this controller passes this value.
        /// </summary>
        private int _languageId
        {
            get
            {
                if (Session["LanguageId"] == null) { return (int)Languages.English; }
                else { return (int)Session["LanguageId"]; }
            }
        }

        //used for both: (1) displaying initial courses list; (2) reviewing courses on search criteria
        public ActionResult ManageCourses()
        {
            // Created outside the try so the view still receives a model when a lookup throws; any
            // lists not yet filled keep their defaults.
            ManageCoursesViewModel model = new ManageCoursesViewModel();
            try
            {
                ViewBag.MFTypes = new ReportsAdminModels().GetPropertyTypes();
                ViewBag.TimingUnits = new CoursesAdminModels().GetTimingUnits(_languageId);

                LearningPlanModels dropdownModel = new LearningPlanModels();
                model.ContinentList = dropdownModel.GetContinents(_languageId, true);
                model.BrandList = dropdownModel.GetBrands(true);
                model.LevelList = dropdownModel.GetLevels(_languageId, true);
                model.WorkareaList = dropdownModel.GetWorkareas(_languageId, 1, true);
                model.FunctionList = new FunctionsAdminModels().GetAllFunctions(_languageId);
                // Set only after every lookup above has succeeded, because it sits inside the try.
                ViewBag.LoadError = TextAndLabels.AdminGeneralErrorLoadData;
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed, so the page still renders with whatever lists
                // were loaded.
                DiagLog.Write("CoursesController.ManageCourses: " + ex.Message);
            }

            return View(model);
        }

        //get list of courses from selecting criteria
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetCourses(ManageCoursesViewModel model)
        {
            // The dropdown list properties are dropped from validation so that they cannot make
            // ModelState invalid for a search.
            ModelState.Remove("ContinentList");
            ModelState.Remove("BrandList");
            ModelState.Remove("LevelList");
            ModelState.Remove("WorkareaList");
            ModelState.Remove("FunctionList");

            // Trimming happens after binding, so a whitespace-only title becomes "" rather than
            // null and still counts as a criterion in the check below.
            model.CourseTitleSearch = (model.CourseTitleSearch != null) ? model.CourseTitleSearch.Trim() : null;
            model.StartCourseID = (model.StartCourseID != null) ? model.StartCourseID.Trim() : null;
            model.EndCourseID = (model.EndCourseID != null) ? model.EndCourseID.Trim() : null;

            if (!ModelState.IsValid)
            {
                // Each message gets "<br>" appended so the client can show the list as HTML lines.
                List<string> errors = ModelState.SelectMany(x => x.Value.Errors.Select(y => y.ErrorMessage + "<br>")).ToList();
                return Json(new { error = true, vErrors = errors });
            }

            int rtnVal = 0;

            JsonResult myJson = new JsonResult();
            var formData = Request.Form;
            // A null filter means no selection; "0" from a dropdown is also treated as no
            // selection, so continentItems="0" leaves continentId null while "12" gives 12.
            int? continentId = null, brandId = null, levelId = null, workareaId = null, workareaMgmtId = null;
            List<int> functionIds = new List<int>();
            if (formData["continentItems"] != null && formData["continentItems"] != "0")
                continentId = Convert.ToInt32(formData["continentItems"]);
            if (formData["brandItems"] != null && formData["brandItems"] != "0")
                brandId = Convert.ToInt32(formData["brandItems"]);
            if (formData["levelItems"] != null && formData["levelItems"] != "0")
                levelId = Convert.ToInt32(formData["levelItems"]);
            if (formData["workareaItems"] != null)
            {
                // workareaItems is expected as "id|name". When the name contains "management" in
                // any case, the id goes to workareaMgmtId even if it is 0; otherwise "0" means
                // none. For example, "5|Management Staff" sets workareaMgmtId to 5 and leaves
                // workareaId null.
                string[] values = formData["workareaItems"].Split('|');

                if (values[1].ToLower().Contains("management"))
                {
                    workareaMgmtId = Convert.ToInt32(values[0]);
                }
                else
                {
                    if (values[0] != "0")
                        workareaId = Convert.ToInt32(values[0]);
                }
            }
            // A comma-separated list such as "3,7" becomes [3, 7]; a missing field leaves the list
            // empty.
            if (formData["functionItems"] != null)
                functionIds = formData["functionItems"].Split(',').Select(x => Convert.ToInt32(x)).ToList();

            //check if any items were selected
            if (model.CourseTitleSearch == null && model.StartCourseID == null && model.EndCourseID == null &&
                continentId == null && brandId == null && levelId == null && workareaId == null && workareaMgmtId == null && functionIds.Count == 0)
                return Json(new { error = true, vErrors = "A dropdown item, Course Title or Starting/Ending Course IDs must be selected" });
            else
            {
                try
                {
                    // Only myJson.Data is reused below, where it is re-wrapped with a success
                    // flag.
                    myJson = Json(new CoursesAdminModels().GetCourses(_languageId, model, continentId, brandId, levelId, workareaId, workareaMgmtId, functionIds));
                    rtnVal = 1;
                }
                catch (Exception ex)
                {
                    DiagLog.Write("CoursesController.GetCourses: " + ex.Message);
                }

                // rtnVal stays 0 if the query threw. MaxJsonLength is raised to Int32.MaxValue so
                // that a large course list is not rejected by the serializer's default length
                // limit.
                if (rtnVal == 0)
                    return Json(new { error = true, vErrors = TextAndLabels.AdminGeneralErrorLoadData });
                else
                    return new JsonResult { Data = new { success = true, result = myJson.Data }, MaxJsonLength = Int32.MaxValue };
            }
        }

        //get mappings assigned to a course
        [HttpPost]
        public ActionResult GetCourseMapping(int programId)
        {
            // Same pattern as GetCourses: rtnVal becomes 1 only when the model call returns
            // without throwing.
            int rtnVal = 0;
            JsonResult myJson = new JsonResult();
            try
            {
                myJson = Json(new CoursesAdminModels().GetCourseMapping(programId));
                rtnVal = 1;
            }
            catch (Exception ex)
            {
                DiagLog.Write("CoursesController.GetCourseMapping: " + ex.Message);
            }
            if (rtnVal == 0)
                return Json(new { error = true, vErrors = TextAndLabels.AdminGeneralErrorLoadData });
            else
                return Json(new { success = true, result = myJson.Data });
        }

        //get list of functions based on category IDs
        [HttpPost]
        public ActionResult GetFunctionsByCategory(List<int> continentIDs, List<int> brandIDs, List<int> levelIDs)
        {
            int rtnVal = 0;
            JsonResult myJson = new JsonResult();
            try
            {
                // The three ID lists are passed through as bound, including null when a list was
                // not posted.
                myJson = Json(new FunctionsAdminModels().GetFunctionsByCategory(_languageId, continentIDs, brandIDs, levelIDs));
                rtnVal = 1;
            }
            catch (Exception ex)
            {
                DiagLog.Write("CoursesController.GetFunctionsByCategory: " + ex.Message);
            }
            if (rtnVal == 0)
                return Json(new { error = true, vErrors = TextAndLabels.AdminGeneralErrorLoadData });
            else
                return Json(new { success = true, result = myJson.Data });
        }

        //save change to course (add, edit, delete, archive)
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult SaveCourseChanges(AddEditCourseViewModel model, string action)
        {
            // Timing and list properties are removed from validation here because the checks below
            // validate them.
            ModelState.Remove("ManagedProgramTiming");
            ModelState.Remove("FranchisedProgramTiming");
            ModelState.Remove("ContinentList");
            ModelState.Remove("BrandList");
            ModelState.Remove("LevelList");
            ModelState.Remove("WorkareaList");
            ModelState.Remove("FunctionList");
            if (action == "delete")
            {
                // A delete needs no title, details or link, so their validation is removed.
                ModelState.Remove("ProgramTitle");
                ModelState.Remove("ProgramAdditionalDetails");
                ModelState.Remove("ProgramLink");
            }

            bool vManagedValid = true;
            bool vFranchisedValid = true;
            // Immediate, Continuous and Annually carry no numeric amount. In that case the unit's
            // own ID is stored as the timing value and the unit is reset to Days. For example, a
            // unit of Annually gives ManagedProgramTiming = (int)Annually and ManagedTimingUnitID
            // = Days. Any other unit requires a timing value, or vManagedValid becomes false.
            if (model.MFTypeID == (int)OwnershipType.Managed || model.MFTypeID == (int)OwnershipType.Both)
            {
                if (model.ManagedTimingUnitID == (int)TimingUnits.Immediate || model.ManagedTimingUnitID == (int)TimingUnits.Continuous || model.ManagedTimingUnitID == (int)TimingUnits.Annually)
                {
                    model.ManagedProgramTiming = model.ManagedTimingUnitID;
                    model.ManagedTimingUnitID = (int)TimingUnits.Days;
                }
                else
                    vManagedValid = (model.ManagedProgramTiming != null) ? true : false;

                // For a managed-only course the franchised fields are cleared so that stale values
                // are not saved.
                if (model.MFTypeID == (int)OwnershipType.Managed)
                {
                    model.FranchisedProgramTiming = null;
                    model.FranchisedTimingUnitID = null;
                }
            }
            // Mirrors the managed branch; for Both, both branches run and both timings are kept.
            if (model.MFTypeID == (int)OwnershipType.Franchised || model.MFTypeID == (int)OwnershipType.Both)
            {
                if (model.FranchisedTimingUnitID == (int)TimingUnits.Immediate || model.FranchisedTimingUnitID == (int)TimingUnits.Continuous || model.FranchisedTimingUnitID == (int)TimingUnits.Annually)
                {
                    model.FranchisedProgramTiming = model.FranchisedTimingUnitID;
                    model.FranchisedTimingUnitID = (int)TimingUnits.Days;
                }
                else
                    vFranchisedValid = (model.FranchisedProgramTiming != null) ? true : false;

                if (model.MFTypeID == (int)OwnershipType.Franchised)
                {
                    model.ManagedProgramTiming = null;
                    model.ManagedTimingUnitID = null;
                }
            }


            int rtnVal = 0;
            // Index 0 fills the error message and index 1 fills the success message. If action
            // matches no case, rtnVal stays 0 and the error is reported with the default Updated
            // text.
            string[] ActionVerb = ActionText.Updated;
            string EntityName = "Course";

            try
            {
                //capture mappings data assigned to selected course
                var mappingForm = Request.Form;
                List<int> Continents, Brands, WorkareaIDs, Functions, LevelWorkareaMgmtIDs;
                Continents = new List<int>();
                Brands = new List<int>();
                WorkareaIDs = new List<int>();
                List<LevelWorkareaViewModel> LevelWorkareaSaveIDs = new List<LevelWorkareaViewModel>();
                LevelWorkareaMgmtIDs = new List<int>();
                Functions = new List<int>();
                bool vWorkareaSetup = false;

                // Mapping data is parsed and validated only for add and edit; delete, archive and
                // unarchive go straight to the switch with empty lists.
                if (action == "add" || action == "edit")
                {
                    //get selected mapping items from dropdowns
                    if (mappingForm["ContinentList"] != null)
                        Continents = mappingForm["ContinentList"].Split(',').Select(x => Convert.ToInt32(x)).ToList();
                    if (mappingForm["BrandList"] != null)
                        Brands = mappingForm["BrandList"].Split(',').Select(x => Convert.ToInt32(x)).ToList();
                    if (mappingForm["WorkareaList"] != null)
                    {
                        // WorkareaList mixes plain IDs with pipe-joined combos; the plain entries
                        // are taken as WorkareaIDs.
                        WorkareaIDs = mappingForm["WorkareaList"].Split(',').Where(x => !x.Contains("|")).Select(y => Convert.ToInt32(y)).ToList();

                        // The check below is order-sensitive. The distinct first parts of the
                        // combos must equal WorkareaIDs item for item. For example, plain "4,9"
                        // with combos "4|2|a,9|3|b" passes, but combos only for 4 set
                        // vWorkareaSetup.
                        List<string> workareaSetCombos = mappingForm["WorkareaList"].Split(',').Where(x => x.Contains("|")).ToList();

                        //if workareaID exists in the Level-Workarea screen, but not in the Level tab then show error
                        if (!workareaSetCombos.Select(x => Convert.ToInt32(x.Split('|')[0])).Distinct().ToList().SequenceEqual(WorkareaIDs))
                            vWorkareaSetup = true;

                        if (!vWorkareaSetup)
                        {
                            foreach (var workareaset in workareaSetCombos)
                            {
                                string[] splitworkareaset = workareaset.Split('|');

                                //verify that that the levelid defined for workareaset is listed as an actual level
                                if (!WorkareaIDs.Contains(Convert.ToInt32(splitworkareaset[0])))
                                {
                                    vWorkareaSetup = true;
                                    break;
                                }

                                // The third part of a combo decides its target: a name containing
                                // "management" adds only the second part to LevelWorkareaMgmtIDs;
                                // any other name adds a level/workarea pair.
                                if (splitworkareaset[2].ToLower().Contains("management"))
                                    LevelWorkareaMgmtIDs.Add(Convert.ToInt32(splitworkareaset[1]));
                                else
                                    LevelWorkareaSaveIDs.Add(new LevelWorkareaViewModel() { LevelID = Convert.ToInt32(splitworkareaset[0]), WorkareaID = Convert.ToInt32(splitworkareaset[1]) });
                            }
                        }
                    }
                    // Parsed like the other lists: "3,7" becomes [3, 7].
                    if (mappingForm["FunctionList"] != null)
                        Functions = mappingForm["FunctionList"].Split(',').Select(x => Convert.ToInt32(x)).ToList();

                    //return any model errors + errors from dropdown
                    List<string> errors = new List<string>();
                    // Model errors and dropdown errors go into one list. The else-if chain below
                    // adds at most one dropdown error, checked in order: timing, then
                    // continent/brand, then level/work area.
                    if (!ModelState.IsValid)
                        errors.AddRange(ModelState.SelectMany(x => x.Value.Errors.Select(y => y.ErrorMessage + "<br>")).ToList());

                    if (!vManagedValid || !vFranchisedValid)
                        errors.Add("Missing or invalid Timing Value");
                    else if ((Continents.Count == 0 || Brands.Count == 0))
                        errors.Add("Missing Continent or Brand selection");
                    else if (WorkareaIDs.Count == 0 || vWorkareaSetup || (LevelWorkareaSaveIDs.Count == 0 && LevelWorkareaMgmtIDs.Count == 0))
                        errors.Add("Missing Level/Work Area selection");

                    // Add and edit stop here when any error was collected, before anything is
                    // written.
                    if (errors.Count > 0)
                        return Json(new { error = true, vErrors = errors });
                }

                //add, edit, delete, archive course
                switch (action)
                {
                    case "add":
                        ActionVerb = ActionText.Added;
                        // The course is inserted first to obtain its new ID for the mappings.
                        // rtnVal reflects only the mapping update.
                        Int32 newCourseID = new CoursesAdminModels().InsertCourse(_languageId, model);
                        rtnVal = new CoursesAdminModels().UpdateCourseMappings(_languageId, newCourseID, Continents, Brands, WorkareaIDs, LevelWorkareaSaveIDs, LevelWorkareaMgmtIDs, Functions);
                        break;
                    case "edit":
                        ActionVerb = ActionText.Updated;
                        rtnVal = new CoursesAdminModels().UpdateCourse(_languageId, model);
                        // Mappings are written only when the course update reported a nonzero
                        // result.
                        if (rtnVal != 0)
                            rtnVal = new CoursesAdminModels().UpdateCourseMappings(_languageId, model.ProgramID, Continents, Brands, WorkareaIDs, LevelWorkareaSaveIDs, LevelWorkareaMgmtIDs, Functions);
                        break;
                    case "delete":
                        ActionVerb = ActionText.Deleted;
                        rtnVal = new CoursesAdminModels().DeleteCourse(_languageId, model.ProgramID);
                        break;
                    case "archive":
                        ActionVerb = ActionText.Archived;
                        // Archive and unarchive make the same call with the same arguments; in
                        // this method only the reported verb differs.
                        rtnVal = new CoursesAdminModels().ArchiveCourse(_languageId, model);
                        break;
                    case "unarchive":
                        ActionVerb = ActionText.Unarchived;
                        rtnVal = new CoursesAdminModels().ArchiveCourse(_languageId, model);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception leaves rtnVal at 0, so the error message below is returned.
                DiagLog.Write("CoursesController.SaveCourseChanges: " + ex.Message);
            }
            // The resource templates are filled with the verb and "Course", with the arguments in
            // a different order for failure and for success.
            if (rtnVal == 0)
                return Json(new { error = true, vErrors = string.Format(TextAndLabels.AdminJobAreasUpdateError, ActionVerb[0], EntityName) });
            else
                return Json(new { success = true, vSuccess = string.Format(TextAndLabels.AdminJobAreasUpdateSuccess, EntityName, ActionVerb[1]) });
        }
    }
}
