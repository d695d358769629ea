/*
 * Serves the admin area's landing page by returning its default view.
 */
using System.Web.Mvc;

namespace LorvaVex.Areas.Admin.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }
    }
}
