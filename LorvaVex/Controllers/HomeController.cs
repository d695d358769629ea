/*
 * Signs users in and serves the landing page. Index checks session flags in a fixed order: logged
 * out, then timed out, then error. When no user is in session, Index calls GetUserEID, which
 * either returns a URL to redirect to or stores the EID in Session["UserId"] and raises _initUser.
 * SetupUser then inserts or loads that user and caches the admin and ownership flags in session
 * for the other controllers and the session filter.
 */
using System;
using System.Linq;
using System.Web;
using LorvaVex.ViewModels.Home;
using System.Web.Mvc;
using System.Net;
using System.Xml.Serialization;
using LorvaVex.Models;
using LorvaVex.SharedLibrary;
using LorvaVex.ViewModels.Admin;

namespace LorvaVex.Controllers
{
    public class HomeController : Controller
    {
		/// <summary>
		/// Falls back to English while no language has been stored; Index stores English on a
		/// user's first visit.
		/// </summary>
		private int _languageId => (Session["LanguageId"] == null ? (int)Resources.Languages.English : (int)Session["LanguageId"]);
		/// <summary>
		/// Set only by GetUserEID when it puts an EID in session; Index reads it to decide whether
		/// SetupUser must run.
		/// </summary>
		bool _initUser { get; set; }

        public ActionResult Index()
        {
            HomeViewModel homeModel = new HomeViewModel();
            ModelState.Clear();
            Session["UserSelections"] = null;

            // pick background image
            int i = DateTime.Now.Second / 10 + 1;
            string strDir = Request.Url.GetLeftPart(UriPartial.Authority) + Url.Content("~");
            // The current second picks one of six images: at second 37, 37 / 10 + 1 = 4 gives
            // homepage-4.jpg.
            ViewBag.backgroundImage = strDir + "/images/homepage-" + i + ".jpg";

            // Logout sets this flag. Outside debug mode it is never cleared, so every later visit
            // shows this message and the session filter keeps redirecting here.
            if (Session["LoggedOut"] != null)
            {
                ViewBag.logoff = true;
                Session["UserId"] = null;
                Session["IsAdmin"] = null;
                Session["ManagedFranchised"] = null;
                Session["UserSelections"] = null;
                if (WebAppConfig.DebugUser == "true")
                {
                    Session["LoggedOut"] = null;
                    Session["Maintenance"] = null;
                }
                ModelState.AddModelError("info", "You have been logged out.  Please close your browser now to fully disconnect from your current session.");
                return View(homeModel);
            }
            // SessionExpireAttribute sets Timeout when a guarded action runs without a user, or
            // runs in the admin area without admin rights.
            if (Session["Timeout"] != null)
            {
                ViewBag.timeout = true;
                if (WebAppConfig.DebugUser == "true")
                    Session["Timeout"] = null;
                ModelState.AddModelError("warning", "Your current session has timed out.  You will need to re-open your browser and log back in.");
                return View(homeModel);
            }
            // GetUserEID sets Error when the SSO call throws; unlike the other flags it is cleared
            // at once, so the message shows only once.
            if (Session["Error"] != null)
            {
                Session["Error"] = null;
                ModelState.AddModelError("error", "We apologize but there was a problem with your last request. You may close this message and start over if you were building a plan. If the problem persists, please contact your administrator.");
                return View(homeModel);
            }

            if (Session["UserId"] == null)
            {
                // Reset before GetUserEID runs. It stays false when the SSO service returns no
                // user, and then SetupUser is skipped and the page renders without a signed-in
                // user.
                _initUser = false;

                // obtain EID, auth
                string sAuth = GetUserEID(Request["sessionToken"]);
                // A non-empty result is a URL to go to, either the SSO login page or the site root
                // after a failure, so no user is set up on this request.
                if (sAuth.Length > 0)
                    return Redirect(sAuth);

				// get user profile
				if (_initUser && !SetupUser(Session["UserId"].ToString()))
				{
					ViewBag.noAccount = true;
					ModelState.AddModelError("error", "There was a problem locating your account in the system.  Please contact your administator for assistance.");
					return View(homeModel);
				}
			}

            // setup Session Vars
            try
            {
                int languageId = (int)Resources.Languages.English;
                if (Session["LanguageId"] == null) {
                    Session["LanguageId"] = languageId;
                }
            }
            catch(Exception ex)
            {
                DiagLog.Write("HomeController.Index: " + ex.Message);
                ModelState.AddModelError("error", "There was a problem accessing the system - please try again.  If the problem persists, please contact your administrator.");
                return View(homeModel);
            }

            // Check if upgrade is in progress
            if (WebAppConfig.Maintenance == "true")
            {
                // The Maintenance flag in session makes SessionExpireAttribute send non-admin
                // pages back here until the flag is cleared.
                Session["Maintenance"] = true;
                ViewBag.maintenance = true;
                ViewBag.MaintenanceDateTime = WebAppConfig.MaintenanceDateTime;
                return View(homeModel);
            }

            homeModel.UserLoggedIn = Session["UserId"] != null;
            return View(homeModel);
        }

        /// <summary>
        /// In debug mode it skips SSO and signs in a fixed debug admin. Otherwise it returns an
        /// empty string once the user is stored or the service returns nothing, and in every other
        /// case the URL Index must redirect to.
        /// </summary>
        string GetUserEID(string sessionToken)
        {
            if (WebAppConfig.DebugUser == "true")
            {
                Session["UserId"] = "debugadmin";
                _initUser = true;
                return "";
            }
            
            // With no token the visitor has not been through SSO yet, so they are sent to the SSO
            // login page for the current site locale.
            if (sessionToken == null)
            {
                if (WebAppConfig.SiteLocale == "dev")
                    return "https://extranet-dev.example/sso/learningplan-dev";
                else
                    return "https://extranet.example/sso/hrlearningplan";
            }
                

            wsRenmevikAuthenticator.RenmevikSSO objRenmevikSSO = new wsRenmevikAuthenticator.RenmevikSSO();
            wsRenmevikAuthenticator.UserType objRenmevikUser;
            int clientId = 0;

            if (WebAppConfig.SiteLocale == "dev")
            {
                objRenmevikSSO.Url = "https://extranetdevsso.example/sso/Auth/User.asmx";
                objRenmevikSSO.Credentials = new NetworkCredential(WebAppConfig.SSOServiceUser, WebAppConfig.SSOServicePassword);
                clientId = 62; // Dev appName is eLearningBridge
            }
            else
            {
                objRenmevikSSO.Url = "https://extranetsso.example/sso/Auth/User.asmx";
                objRenmevikSSO.Credentials = new NetworkCredential(WebAppConfig.SSOServiceUser, WebAppConfig.SSOServicePassword);
                clientId = 1044; // Prod appName is Hrlearningplan
            }
                

            // call WA to validate session id & obtain EID
            try
            {
                // A null user falls through to the empty return, leaving Session["UserId"] unset.
                objRenmevikUser = objRenmevikSSO.GetUserDetails(sessionToken, clientId);
                if (objRenmevikUser != null)
                {
                    DiagLog.Write("HomeController.GetUserEID.objRenmevikUser: " + objRenmevikUser.EID);
                    Session["UserId"] = objRenmevikUser.EID;
                    _initUser = true;
                }
            }
            catch (Exception ex)
            {
                DiagLog.Write("HomeController.GetUserEID - WebServices: " + ex.Message);
                Session["Error"] = true;
                return Request.Url.GetLeftPart(UriPartial.Authority) + Url.Content("~");
            }

            return "";
        }

        /// <summary>
        /// Returns false only when the database calls throw; a new user starts as franchised and
        /// non-admin.
        /// </summary>
        bool SetupUser (string userEID) {
            try
            {
                // Setup user for new session - first time thru
                UserViewModel user = new UserViewModel { EID = userEID, ManagedFranchised = (int)Resources.OwnershipType.Franchised, IsAdmin = false};
                // A zero result from InsertUser means the EID already exists, so the stored
                // profile replaces the defaults.
                if (new UserModels().InsertUser(user) == 0)
                {
                    // not a new user get user info and save in session
                    user = new UserModels().GetUser(userEID);
                }
                Session["IsAdmin"] = user.IsAdmin;
                Session["ManagedFranchised"] = user.ManagedFranchised;
                return true;
            }
            catch (Exception ex)
            {
                DiagLog.Write("HomeController.SetupUser: " + ex.Message);
                return false;
            }
        }

        public ActionResult Logout()
        {
            Session["LoggedOut"] = true;
            return RedirectToAction("Index", "Home");
        }

        [HttpPost]
        public void UpdateOwnership(int ownership) 
        {
            // LearningPlanController.FilterPlan reads this value as the ownership type for its
            // dropdowns.
            Session["ManagedFranchised"] = ownership;  // Resources.OwnershipType: 1 = Managed, 2 = Franchised
        }

		public ActionResult Help()
		{
			HelpViewModel model = new HelpViewModel();

			try
			{
				model = new HomeModels().GetHelpPageContent(_languageId);
			}
			catch (Exception ex)
			{
				DiagLog.Write("HomeController.Help: " + ex.Message);
				ModelState.AddModelError("error", "There was a problem loading the Help page");
			}

			return View(model);
		}
	}
}
