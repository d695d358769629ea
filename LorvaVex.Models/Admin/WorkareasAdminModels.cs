/*
 * One view model drives two separate table pairs: work areas and management roles, each a parent
 * row with per-language name rows. WorkareaType picks the pair. Exactly "Work Area" selects work
 * areas, and any other value, null included, selects management roles. The same WorkareaID field
 * carries whichever parent ID applies. Insert and delete run both saves in one transaction, with
 * the parent written first and the translation removed first. Each method returns the last
 * SaveChanges count, or 0 when the model is null, a lookup fails or an exception is caught.
 */
using LorvaVex.DataLayer;
using static LorvaVex.SharedLibrary.Resources;
using LorvaVex.ViewModels.LearningPlan;
using System;
using System.Collections.Generic;
using System.Linq;
using LorvaVex.SharedLibrary;


namespace LorvaVex.Models.Admin
{
	public sealed class WorkareasAdminModels
	{
		public int InsertWorkarea(int languageId, WorkareaViewModel model)
		{
			// Declared before the null check and only set by the second save. It stays 0 when the
			// transaction rolls back.
			int rowsAffected = 0;

			if (model == null) return 0;

			WorkArea waItem = null;
			ManagementRole mrItem = null;

			using (var dbContext = new RenmevikLPTEntities())
			{
				// Names are compared only within the chosen kind, ignoring case and per language.
				// A management role may therefore share a name with a work area.
				if (model.WorkareaType == "Work Area")
				{
					var dbItem = dbContext.WorkAreasTranslations.Where(item => item.LanguageID == languageId && item.WorkArea.ToLower() == model.WorkareaName.ToLower()).FirstOrDefault();

					if (dbItem != null) return 0;
				}
				else
				{
					var dbItem = dbContext.ManagementRolesTranslations.Where(item => item.LanguageID == languageId && item.ManagementRole.ToLower() == model.WorkareaName.ToLower()).FirstOrDefault();

					if (dbItem != null) return 0;
				}

				using (var transaction = dbContext.Database.BeginTransaction())
				{
					try
					{
						if (model.WorkareaType == "Work Area")
						{
							waItem = new LorvaVex.DataLayer.WorkArea();

							dbContext.WorkAreas.Add(waItem);
							// This save assigns WorkAreaID, which the translation below needs as
							// its reference.
							dbContext.SaveChanges();


							int workareaID = waItem.WorkAreaID;

							dbContext.WorkAreasTranslations.Add(new LorvaVex.DataLayer.WorkAreasTranslation() { WorkAreaID = workareaID, LanguageID = languageId, WorkArea = model.WorkareaName });
							// Only this save's count is returned, so a successful insert yields 1.
							rowsAffected = dbContext.SaveChanges();
						}
						else
						{
							mrItem = new ManagementRole();

							dbContext.ManagementRoles.Add(mrItem);
							// The same two-step pattern as the work area branch: the save produces
							// ManagementRoleID for the translation.
							dbContext.SaveChanges();


							int managementRoleID = mrItem.ManagementRoleID;

							dbContext.ManagementRolesTranslations.Add(new ManagementRolesTranslation() { ManagementRoleID = managementRoleID, LanguageID = languageId, ManagementRole = model.WorkareaName });
							rowsAffected = dbContext.SaveChanges();
						}

						// A single commit covers whichever branch ran. An exception in either
						// branch undoes both of its saves.
						transaction.Commit();
					}
					catch (Exception e)
					{
						transaction.Rollback();

						DiagLog.Write("WorkareasAdminModels.InsertWorkarea: " + e.Message);
					}
				}
			}

			return rowsAffected;
		}

		public int UpdateWorkarea(int languageId, WorkareaViewModel model)
		{
			if (model == null) return 0;

			using (var dbContext = new RenmevikLPTEntities())
			{
				if (model.WorkareaType == "Work Area")
				{
					// WorkareaID is matched against WorkAreaID here and against ManagementRoleID
					// in the other branch, so the type sent must match the kind of ID.
					var dbItem = dbContext.WorkAreasTranslations.Where(item => item.LanguageID == languageId && item.WorkAreaID == model.WorkareaID).FirstOrDefault(); 
					if (dbItem == null) return 0;

					dbItem.WorkArea = model.WorkareaName;
					dbContext.Entry(dbItem).State = System.Data.Entity.EntityState.Modified;
				}
				else
				{
					var dbItem = dbContext.ManagementRolesTranslations.Where(item => item.LanguageID == languageId && item.ManagementRoleID == model.WorkareaID).FirstOrDefault(); 
					if (dbItem == null) return 0;

					dbItem.ManagementRole = model.WorkareaName;
					dbContext.Entry(dbItem).State = System.Data.Entity.EntityState.Modified;
				}
	
				// One save writes the single translation changed by either branch, returning 1
				// when the row was found.
				return dbContext.SaveChanges();
			}
		}

		public int DeleteWorkarea(int languageId, WorkareaViewModel model)
		{
			if (model == null) return 0;

			WorkAreasTranslation waTranslationItem = null;
			LorvaVex.DataLayer.WorkArea waItem = null;
			ManagementRolesTranslation mrTranslationItem = null;
			ManagementRole mrItem = null;

			using (var dbContext = new RenmevikLPTEntities())
			{
				// Both rows are loaded before the transaction opens. A missing parent or a missing
				// translation in this language returns 0 with nothing removed.
				if (model.WorkareaType == "Work Area")
				{
					waTranslationItem = dbContext.WorkAreasTranslations.Where(item => item.LanguageID == languageId && item.WorkAreaID == model.WorkareaID).FirstOrDefault();
					waItem = dbContext.WorkAreas.Where(item => item.WorkAreaID == model.WorkareaID).FirstOrDefault();

					if (waItem == null || waTranslationItem == null) return 0;
				}
				else
				{
					mrTranslationItem = dbContext.ManagementRolesTranslations.Where(item => item.LanguageID == languageId && item.ManagementRoleID == model.WorkareaID).FirstOrDefault();
					mrItem = dbContext.ManagementRoles.Where(item => item.ManagementRoleID == model.WorkareaID).FirstOrDefault();

					if (mrItem == null || mrTranslationItem == null) return 0;
				}

				int rowsAffected = 0;

				using (var transaction = dbContext.Database.BeginTransaction())
				{
					try
					{
						// The same test as the lookup picks the branch, so the items removed are
						// the ones loaded above.
						if (model.WorkareaType == "Work Area")
						{
							// The translation is removed and saved before its parent, which it
							// references by ID.
							dbContext.WorkAreasTranslations.Remove(waTranslationItem);
							dbContext.Entry(waTranslationItem).State = System.Data.Entity.EntityState.Deleted;
							dbContext.SaveChanges();

							dbContext.WorkAreas.Remove(waItem);
							dbContext.Entry(waItem).State = System.Data.Entity.EntityState.Deleted;
							rowsAffected = dbContext.SaveChanges();
						}
						else
						{
							dbContext.ManagementRolesTranslations.Remove(mrTranslationItem);
							dbContext.Entry(mrTranslationItem).State = System.Data.Entity.EntityState.Deleted;
							dbContext.SaveChanges();


							dbContext.ManagementRoles.Remove(mrItem);
							dbContext.Entry(mrItem).State = System.Data.Entity.EntityState.Deleted;
							rowsAffected = dbContext.SaveChanges();
						}

						transaction.Commit();
					}
					catch (Exception e)
					{
						transaction.Rollback();

						DiagLog.Write("WorkareasAdminModels.DeleteWorkarea: " + e.Message);
					}
				}

				// The value is 1 when the parent delete succeeded and 0 when it failed or rolled
				// back.
				return rowsAffected;
			}
		}

		public int ArchiveWorkarea(int languageId, WorkareaViewModel model)
		{
			if (model == null) return 0;

			using (var dbContext = new RenmevikLPTEntities())
			{
				// Archiving touches only the parent row of the chosen kind and copies the model's
				// flag, so the same call can also restore an item.
				if (model.WorkareaType == "Work Area")
				{
					var dbItem = dbContext.WorkAreas.Where(item => item.WorkAreaID == model.WorkareaID).FirstOrDefault(); 
					if (dbItem == null) return 0;

					dbItem.IsWorkAreaArchived = model.Archived;
					dbContext.Entry(dbItem).State = System.Data.Entity.EntityState.Modified;
				}
				else
				{
					var dbItem = dbContext.ManagementRoles.Where(item => item.ManagementRoleID == model.WorkareaID).FirstOrDefault(); 
					if (dbItem == null) return 0;

					dbItem.IsManagementRoleArchived = model.Archived;
					dbContext.Entry(dbItem).State = System.Data.Entity.EntityState.Modified;
				}

				return dbContext.SaveChanges();
			}
		}
	}
}
