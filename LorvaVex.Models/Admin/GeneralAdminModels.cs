/*
 * Replaces the stored help-page text for one language with the view model's text and returns the
 * count of rows saved, or 0 when the model is null or no matching translation row exists.
 */
using LorvaVex.DataLayer;
using LorvaVex.SharedLibrary;
using LorvaVex.ViewModels.Admin;
using System.Data.Entity;
using System.Linq;
using System.Web;

namespace LorvaVex.Models.Admin
{
    public sealed class GeneralAdminModels
    {
        #region HelpTextImplementation
        public int UpdateHelpPageContent(int languageId, HelpViewModel model)
        {
            if (model == null)
                return 0;

            using (RenmevikLPTEntities db = new RenmevikLPTEntities())
            {
                // Matches on language and the help-page section id; if several rows match, only
                // the first is updated.
                PageContentsTranslation pageContentTranslation = db.PageContentsTranslations.Where(item => item.LanguageID == languageId && item.PageContentID == (int)Resources.PageSection.HelpPage).FirstOrDefault();
                if (pageContentTranslation == null)
                    return 0;

                pageContentTranslation.PageContent = model.HelpText;

                db.Entry(pageContentTranslation).State = EntityState.Modified;
                // The count is usually 1.
                return db.SaveChanges();
            }
        }
        #endregion

    }
}
