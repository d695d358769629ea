/*
 * Manages employee levels as a parent row with one name row per language: inserting, renaming,
 * deleting and toggling the archive flag. Insert saves the parent first to get its generated ID,
 * then adds the translation, both inside one transaction. Delete removes the translation before
 * the parent in the same way. Renaming affects only the given language, and archiving affects only
 * the parent row. Each method returns the count of its last SaveChanges, or 0 on null input, a
 * missing row or a caught exception.
 */
using LorvaVex.DataLayer;
using LorvaVex.ViewModels.LearningPlan;
using System;
using System.Linq;
using LorvaVex.SharedLibrary;


namespace LorvaVex.Models.Admin
{
	public sealed class LevelsAdminModels
	{
		public int InsertLevel(int languageId, LevelViewModel model)
		{
			if (model == null) return 0;

			using (var dbContext = new RenmevikLPTEntities())
			{
				// This query only tests whether the name exists, so the result is not tracked. The
				// comparison is per language and ignores case, so "Senior" blocks "SENIOR".
				var dbItem = dbContext.EmployeeLevelsTranslations.AsNoTracking().Where(item => item.LanguageID == languageId && item.EmployeeLevel.ToLower() == model.LevelName.ToLower()).FirstOrDefault();
				if (dbItem != null) return 0;

				int rowsAffected = 0;

				using (var transaction = dbContext.Database.BeginTransaction())
				{
					try {
						var levelItem = new LorvaVex.DataLayer.EmployeeLevel();

						dbContext.EmployeeLevels.Add(levelItem);
						// The parent must be saved before the translation so that EmployeeLevelID
						// holds the value the database generated.
						dbContext.SaveChanges();


						int levelID = levelItem.EmployeeLevelID;

						dbContext.EmployeeLevelsTranslations.Add(new LorvaVex.DataLayer.EmployeeLevelsTranslation() { EmployeeLevelID = levelID, LanguageID = languageId, EmployeeLevel = model.LevelName });
						// The returned count covers this save only: 1 for the translation row on
						// success.
						rowsAffected = dbContext.SaveChanges();

						transaction.Commit();
					}
					catch (Exception e)
					{
						transaction.Rollback();

						DiagLog.Write("LevelsAdminModels.InsertLevel: " + e.Message);
					}
				}
				
				
				return rowsAffected;
			}
		}

		public int UpdateLevel(int languageId, LevelViewModel model)
		{
			if (model == null) return 0;

			using (var dbContext = new RenmevikLPTEntities())
			{
				// Because this row is loaded without tracking, setting its state to Modified below
				// attaches it. All of its columns are then written, not only the name.
				var dbItem = dbContext.EmployeeLevelsTranslations.AsNoTracking().Where(item => item.LanguageID == languageId && item.EmployeeLevelID == model.LevelID).FirstOrDefault();
				if (dbItem == null) return 0;

				dbItem.EmployeeLevel = model.LevelName;
				dbContext.Entry(dbItem).State = System.Data.Entity.EntityState.Modified;

				return dbContext.SaveChanges();
			}
		}

		public int DeleteLevel(int languageId, LevelViewModel model)
		{
			if (model == null) return 0;

			using (var dbContext = new RenmevikLPTEntities())
			{
				var levelItem = dbContext.EmployeeLevels.Where(item => item.EmployeeLevelID == model.LevelID).FirstOrDefault();

				var translationItem = dbContext.EmployeeLevelsTranslations.Where(item => item.LanguageID == languageId && item.EmployeeLevelID == model.LevelID).FirstOrDefault();

				// Nothing is deleted unless both rows exist, including a translation for this
				// particular language.
				if (levelItem == null || translationItem == null) return 0;

				int rowsAffected = 0;

				using (var transaction = dbContext.Database.BeginTransaction())
				{
					try
					{
						// The translation references EmployeeLevelID, so it goes first. A failure
						// on the parent rolls both removals back through the shared transaction.
						dbContext.EmployeeLevelsTranslations.Remove(translationItem);
						dbContext.Entry(translationItem).State = System.Data.Entity.EntityState.Deleted;
						dbContext.SaveChanges();

						dbContext.EmployeeLevels.Remove(levelItem);
						dbContext.Entry(levelItem).State = System.Data.Entity.EntityState.Deleted;
						rowsAffected = dbContext.SaveChanges();

						transaction.Commit();
					}
					catch (Exception e)
					{
						transaction.Rollback();

						DiagLog.Write("LevelsAdminModels.DeleteLevel: " + e.Message);
					}
				}

				return rowsAffected;
			}
		}

		public int ArchiveLevel(int languageId, LevelViewModel model)
		{
			if (model == null) return 0;

			using (var dbContext = new RenmevikLPTEntities())
			{
				var dbItem = dbContext.EmployeeLevels.Where(item => item.EmployeeLevelID == model.LevelID).FirstOrDefault();
				if (dbItem == null) return 0;

				// The model's value is copied as is, so passing false un-archives the level.
				dbItem.IsEmployeeLevelArchived = model.Archived;
				dbContext.Entry(dbItem).State = System.Data.Entity.EntityState.Modified;

				return dbContext.SaveChanges();
			}
		}
	}
}
