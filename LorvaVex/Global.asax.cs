using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using LorvaVex.Controllers;
using LorvaVex.SharedLibrary;

namespace LorvaVex
{
    public class MvcApplication : HttpApplication
    {
        /// <summary>
        /// Registers the areas, the global filters and the default route, and turns on the
        /// diagnostic log as the settings say.
        /// </summary>
        protected void Application_Start()
        {
            DiagLog.LogFilePath = Server.MapPath("~/App_Data");
            DiagLog.UseDiagnosticLogging = WebAppConfig.UseDiagnosticLogging;

            AreaRegistration.RegisterAllAreas();
            GlobalFilters.Filters.Add(new SessionExpireAttribute());
            RouteTable.Routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            RouteTable.Routes.MapRoute(
                "Default",
                "{controller}/{action}/{id}",
                new { controller = "Home", action = "Index", id = UrlParameter.Optional },
                new[] { "LorvaVex.Controllers" }
            );
        }
    }
}
