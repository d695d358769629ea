/*
 * Reads reference data for the home pages from the database: the list of languages and the
 * translated help-page text for one language. Each method opens its own context, maps entity rows
 * into view models and returns an empty model rather than null when nothing is found.
 */
using LorvaVex.DataLayer;
using LorvaVex.SharedLibrary;
using LorvaVex.ViewModels.Admin;
using LorvaVex.ViewModels.Home;
using LorvaVex.ViewModels.LearningPlan;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity.Core.Objects;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography;
using System.Web;

namespace LorvaVex.Models
{
    public sealed class HomeModels
    {
        /// <summary>
        /// Returns one LanguageViewModel per row that the GetLanguages procedure yields, or an
        /// empty list if the call gives null.
        /// </summary>
        public List<LanguageViewModel> GetLanguages()
        {
            using (RenmevikLPTEntities db = new RenmevikLPTEntities())
            {
                List<LanguageViewModel> model = new List<LanguageViewModel>();
                ObjectResult<GetLanguages_Result> items = db.GetLanguages();
                if (items != null)
                {
                    // ToList runs inside the using block because the ObjectResult can be
                    // enumerated only once and needs the context still open.
                    model = (from x in items
                             select new LanguageViewModel()
                             {
                                 LanguageID = x.LanguageID,
                                 LanguageName = x.Language,
                                 LanguageCode = x.LanguageCode
                             }).ToList();
                }

                return model;
            }

        }

        public HelpViewModel GetHelpPageContent(int languageId)
        {
            using (RenmevikLPTEntities db = new RenmevikLPTEntities())
            {
                HelpViewModel model = new HelpViewModel();
                var item = db.PageContentsTranslations
                    .Where(i => i.LanguageID == languageId && i.PageContentID == (int)Resources.PageSection.HelpPage)
                    .FirstOrDefault();

                // With no translation for this language, the default HelpViewModel is returned, so
                // callers get empty fields instead of null.
                if (item != null)
                {
                    model = new HelpViewModel()
                    {
                        HelpTextID = item.PageContentID,
                        HelpText = item.PageContent
                    };
                }

                return model;
            }

        }
    }
}
