/*
 * Action filter that sends requests back to Home/Index when the session is logged out or has no
 * user. It also redirects admin-area requests that lack admin rights, and non-admin requests while
 * maintenance is flagged. Home actions outside the admin area are never checked, so the redirect
 * target itself cannot loop.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;

namespace LorvaVex.Controllers
{
  public class SessionExpireAttribute : ActionFilterAttribute
  {
      public override void OnActionExecuting(ActionExecutingContext filterContext)
      {
          var controller = filterContext.ActionDescriptor.ControllerDescriptor;
          bool isAdmin = controller.ControllerType.Namespace.Contains(".Admin");
          // Runs the checks for every controller other than Home, and for any controller whose
          // namespace contains ".Admin".
          if (controller.ControllerName != "Home" | isAdmin)
          {
              HttpSessionState session = HttpContext.Current.Session;
              bool redirect = false;
              if (session != null)
              {
                  if (session["LoggedOut"] != null)
                  {
                      redirect = true;
                  }
                  else if (session["UserId"] == null || (isAdmin && (session["IsAdmin"] == null || !bool.Parse(session["IsAdmin"].ToString()))))
                  {
                      // session timeout
                      session["Timeout"] = true;
                      redirect = true;
                  }
                  else if (!isAdmin && session["Maintenance"] != null)
                  {
                      redirect = true;
                  }

                  if (redirect)
                  {
                      // Home/Index turns the session flags into the logged-out, timeout or
                      // maintenance message.
                      filterContext.Result = new RedirectResult("~/Home/Index");
                      return;
                  }
              }
          }
          base.OnActionExecuting(filterContext);
      }
  }
}
