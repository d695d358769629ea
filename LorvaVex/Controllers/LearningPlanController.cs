/*
 * Serves the learning-plan pages. FilterPlan shows the dropdowns, GetWorkareas and GetFunctions
 * feed the dependent lists as JSON, ReviewPlan saves the posted choices, and BuildPlan lists
 * courses for them. The choices travel between requests in Session["UserSelections"]: ReviewPlan
 * writes it, BuildPlan reads it, and ResetPlan and HomeController.Index clear it. Language and
 * ownership come from session values set by HomeController.
 */
using LorvaVex.Models;
using LorvaVex.SharedLibrary;
using LorvaVex.ViewModels.LearningPlan;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace LorvaVex.Controllers
{
    public class LearningPlanController : Controller
    {
		private int _languageId => (Session["LanguageId"] == null ? (int)Resources.Languages.English : (int)Session["LanguageId"]);

		public ActionResult FilterPlan()
        {
            LearningPlanViewModel LPModel = new LearningPlanViewModel();
            try
            {
                // Ownership falls back to franchised when HomeController has not stored one;
                // UpdateOwnership can change it.
                int ownership = (Session["ManagedFranchised"] == null ? (int)Resources.OwnershipType.Franchised : (int)Session["ManagedFranchised"]);
                // Earlier selections in session are handed to the model along with the language
                // and ownership; they are null on a fresh plan or after ResetPlan.
                LearningPlanModels selections = new LearningPlanModels
                {
                    UserSelections = (UserSelectionsViewModel)Session["UserSelections"]
                };
                                               
                LPModel = selections.GetUnfilteredDropdowns(_languageId, ownership);
            }
            catch (Exception ex)
            {
                // On failure the empty view model is rendered, so the page shows without dropdown
                // data.
                DiagLog.Write("LearningPlanController.FilterPlan: " + ex.Message);
            }
            return View(LPModel);
        }

        /// <summary>
        /// Json called without JsonRequestBehavior.AllowGet refuses GET requests, so this action
        /// and GetFunctions answer only POST calls. On failure each returns an empty list.
        /// </summary>
        public JsonResult GetWorkareas(int levelId)
        {
            List<WorkareaViewModel> workareaList = new List<WorkareaViewModel>();
            try
            {
                new LearningPlanModels().UserSelections = (UserSelectionsViewModel)Session["UserSelections"];
                workareaList = new LearningPlanModels().GetWorkareas(_languageId, levelId, false);
            }
            catch (Exception ex)
            {
                DiagLog.Write("LearningPlanController.GetWorkareas: " + ex.Message);
            }
            return Json(workareaList);
        }

        public JsonResult GetFunctions(int continentId, int brandId, int levelId)
        {
            List<FunctionViewModel> functionList = new List<FunctionViewModel>();
            try
            {
                new LearningPlanModels().UserSelections = (UserSelectionsViewModel)Session["UserSelections"];
                functionList = new LearningPlanModels().GetFunctions(_languageId, continentId, brandId, levelId, false);
            }
            catch (Exception ex)
            {
                DiagLog.Write("LearningPlanController.GetFunctions: " + ex.Message);
            }
            return Json(functionList);
        }

        /// <summary>
        /// Clearing the selections starts the plan over; FilterPlan then builds fresh dropdowns.
        /// </summary>
        public ActionResult ResetPlan()
        {
            Session["UserSelections"] = null;
            return RedirectToAction("FilterPlan", "LearningPlan");
        }

        [HttpPost]
        [ValidateAntiForgeryToken()]
        public ActionResult ReviewPlan(LearningPlanViewModel formModel, FormCollection form)
        {
            // The choices arrive as display names in hidden fields. A missing field becomes an
            // empty string, and the HGC checkbox counts as true whenever it is posted at all.
            UserSelectionsViewModel userSelections = new UserSelectionsViewModel()
            {
                Ownership = new OwnershipViewModel()
                {
                    OwnershipType = form["ownershipHidden"] == null ? String.Empty : form["ownershipHidden"],
                },

                FullName = form["nameHidden"] == null ? String.Empty : form["nameHidden"],

                Continent = new ContinentViewModel()
                {
                    ContinentName = form["continentHidden"] == null ? String.Empty : form["continentHidden"],
                },

                Brand = new BrandViewModel()
                {
                    BrandName = form["brandHidden"] == null ? String.Empty : form["brandHidden"],
                },

                Level = new LevelViewModel()
                {
                    LevelName = form["levelHidden"] == null ? String.Empty : form["levelHidden"],
                },

                IsHGC = form["HGC"] == null ? false : true,

                Workarea = new WorkareaViewModel()
                {
                    WorkareaName = form["workareaHidden"] == null ? String.Empty : form["workareaHidden"],
                },

                FunctionList = new List<FunctionViewModel>()
                {
                    new FunctionViewModel()
                    {
                        FunctionName = form["functionHidden"] == null ? String.Empty : form["functionHidden"],
                    }
                },
            };
            // The saved copy returned here, not the posted one, goes into session, and the IDs
            // read below come from it.
            UserSelectionsViewModel returnUserSelections = new LearningPlanModels().SaveLearningPlanSelections(_languageId, userSelections);
            Session["UserSelections"] = returnUserSelections;

            // A non-empty hidden value means a choice was made, so any model errors for the
            // matching list property are removed before validity is checked.
            if (userSelections.Ownership.OwnershipType != "")
                ModelState.Remove("OwnershipList");

            if (userSelections.Continent.ContinentName != "")
                ModelState.Remove("ContinentList");

            if (!ModelState.IsValid)
            {
				// Unlike FilterPlan, the fallback here is managed, used when the saved ownership
				// is missing or has no positive ID.
				int ownershipId = (returnUserSelections.Ownership != null) && (returnUserSelections.Ownership.OwnershipID > 0) ? returnUserSelections.Ownership.OwnershipID : (int)Resources.OwnershipType.Managed;
				LearningPlanModels LPModel = new LearningPlanModels();

                LearningPlanViewModel viewModel = LPModel.GetUnfilteredDropdowns(_languageId, ownershipId);
                viewModel.UserSelections = (UserSelectionsViewModel)Session["UserSelections"];
                viewModel.FullName = returnUserSelections.FullName;

                // The dependent lists are reloaded from the saved level, continent and brand IDs
                // before the form is shown again.
                viewModel.WorkareaList = LPModel.GetWorkareas(_languageId, returnUserSelections.Level.LevelID, false);
                viewModel.FunctionList = LPModel.GetFunctions(_languageId, returnUserSelections.Continent.ContinentID, returnUserSelections.Brand.BrandID, returnUserSelections.Level.LevelID, false);

                return View("FilterPlan", viewModel);
            }

            // A relative redirect, resolved against the current LearningPlan URL to reach the
            // BuildPlan action.
            return Redirect("BuildPlan");
        }

        public ActionResult BuildPlan()
        {
            UserSelectionsViewModel model = new UserSelectionsViewModel();
            try
            {
                // Without saved selections an empty model is rendered; if any step below throws,
                // the model is rendered as far as it was built.
                if (Session["UserSelections"] != null)
                {
                    model = (UserSelectionsViewModel)Session["UserSelections"];
                    model = new LearningPlanModels().GetBuildPlanCourses(_languageId, model);
                    // The user's EID from session serves both as the email address and as the key
                    // for logging the selections.
                    model.Email = new UserEmailAddress { EmailAddress = Session["UserId"].ToString() };
                    string userId = Session["UserId"].ToString();
                    new UserModels().LogUserSelections(userId, model);

                }
            }
            catch (Exception ex)
            {
                DiagLog.Write("LearningPlanController.BuildPlan: " + ex.Message);
            }

            return View(model);
        }

    }
}
