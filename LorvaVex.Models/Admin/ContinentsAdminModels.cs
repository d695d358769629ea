/*
 * Maintains continents as a parent row plus one name row per language, adding, renaming, removing
 * and archiving them for the language passed in. Insert and delete touch both tables inside one
 * transaction. They write the parent before its translation and remove them in the reverse order.
 * Archiving sets a flag on the parent row alone, while renaming changes only the given language's
 * text. Each method returns the count from its final SaveChanges, or 0 on null input, a failed
 * lookup or a caught exception.
 */
using LorvaVex.DataLayer;
using LorvaVex.ViewModels.LearningPlan;
using System;
using System.Linq;
using LorvaVex.SharedLibrary;

namespace LorvaVex.Models.Admin
{
	public sealed class ContinentsAdminModels
	{
		public int InsertContinent(int languageId, ContinentViewModel model)
		{
			if (model == null) return 0;

			using (var dbContext = new RenmevikLPTEntities())
			{
				// The duplicate check is per language and ignores case: "Asia" in language 1
				// blocks "ASIA" in language 1 but not in language 2.
				var dbItem = dbContext.ContinentsTranslations.Where(item => item.LanguageID == languageId && item.Continent.ToLower() == model.ContinentName.ToLower()).FirstOrDefault();
				if (dbItem != null) return 0;

				int rowsAffected = 0;

				using (var transaction = dbContext.Database.BeginTransaction())
				{
					try
					{
						var continentItem = new LorvaVex.DataLayer.Continent();

						dbContext.Continents.Add(continentItem);
						// This first save makes the database assign ContinentID, which the entity
						// receives so the translation can reference it on the next lines.
						dbContext.SaveChanges();


						int continentID = continentItem.ContinentID;

						dbContext.ContinentsTranslations.Add(new ContinentsTranslation() { ContinentID = continentID, LanguageID = languageId, Continent = model.ContinentName });
						// Only the second save's count is kept, so a successful insert returns 1
						// even though two rows were written.
						rowsAffected = dbContext.SaveChanges();

						transaction.Commit();
					}
					catch (Exception e)
					{
						transaction.Rollback();

						DiagLog.Write("ContinentsAdminModels.InsertContinent: " + e.Message);
					}
				}


				return rowsAffected;
			}
		}

		public int UpdateContinent(int languageId, ContinentViewModel model)
		{
			if (model == null) return 0;

			using (var dbContext = new RenmevikLPTEntities())
			{
				var dbItem = dbContext.ContinentsTranslations.Where(item => item.LanguageID == languageId && item.ContinentID == model.ContinentID).FirstOrDefault();
				if (dbItem == null) return 0;

				dbItem.Continent = model.ContinentName;
				dbContext.Entry(dbItem).State = System.Data.Entity.EntityState.Modified;

				return dbContext.SaveChanges();
			}
		}

		public int DeleteContinent(int languageId, ContinentViewModel model)
		{
			if (model == null) return 0;

			using (var dbContext = new RenmevikLPTEntities())
			{
				var continentItem = dbContext.Continents.Where(item => item.ContinentID == model.ContinentID).FirstOrDefault();

				var translationItem = dbContext.ContinentsTranslations.Where(item => item.LanguageID == languageId && item.ContinentID == model.ContinentID).FirstOrDefault();

				// Both the parent and its translation in languageId must exist; a continent with
				// no name in this language is left untouched.
				if (continentItem == null || translationItem == null) return 0;

				int rowsAffected = 0;

				using (var transaction = dbContext.Database.BeginTransaction())
				{
					try
					{
						// The translation holds the ContinentID, so it is removed and saved before
						// the parent. Both saves share the transaction, so a failure on the parent
						// also undoes the translation delete.
						dbContext.ContinentsTranslations.Remove(translationItem);
						dbContext.Entry(translationItem).State = System.Data.Entity.EntityState.Deleted;
						dbContext.SaveChanges();

						dbContext.Continents.Remove(continentItem);
						dbContext.Entry(continentItem).State = System.Data.Entity.EntityState.Deleted;
						rowsAffected = dbContext.SaveChanges();

						transaction.Commit();
					}
					catch (Exception e)
					{
						transaction.Rollback();

						DiagLog.Write("ContinentsAdminModels.DeleteContinent: " + e.Message);
					}
				}

				return rowsAffected;
			}
		}

		public int ArchiveContinent(int languageId, ContinentViewModel model)
		{
			if (model == null) return 0;

			using (var dbContext = new RenmevikLPTEntities())
			{
				var dbItem = dbContext.Continents.Where(item => item.ContinentID == model.ContinentID).FirstOrDefault();
				if (dbItem == null) return 0;

				// Archiving works on the parent row, not on a translation, so languageId plays no
				// part here.
				dbItem.IsContinentArchived = model.Archived;
				dbContext.Entry(dbItem).State = System.Data.Entity.EntityState.Modified;

				return dbContext.SaveChanges();
			}
		}
	}
}
