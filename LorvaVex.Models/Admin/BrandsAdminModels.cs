/*
 * Creates, renames, deletes and sets the archive flag on brand rows. Each method opens its own
 * database context and returns the count from SaveChanges. It returns 0 when the model is null or
 * the lookup against existing rows fails. Only deletion runs inside an explicit transaction, and
 * it logs any exception instead of rethrowing it.
 */
using LorvaVex.DataLayer;
using LorvaVex.ViewModels.LearningPlan;
using System;
using System.Linq;
using LorvaVex.SharedLibrary;


namespace LorvaVex.Models.Admin
{
	public sealed class BrandsAdminModels
	{
		public int InsertBrand(int languageId, BrandViewModel model)
		{
			if (model == null) return 0;

			using (var dbContext = new RenmevikLPTEntities())
			{
				// Both sides are lower-cased before comparing, so "Alpha" is rejected when "ALPHA"
				// already exists, and the method returns 0 without writing.
				var dbItem = dbContext.Brands.Where(item => item.Brand1.ToLower() == model.BrandName.ToLower()).FirstOrDefault();
				if (dbItem != null) return 0;

				dbContext.Brands.Add(new Brand() { Brand1 = model.BrandName });
				return dbContext.SaveChanges();
			}
		}

		public int UpdateBrand(int languageId, BrandViewModel model)
		{
			if (model == null) return 0;

			using (var dbContext = new RenmevikLPTEntities())
			{
				var dbItem = dbContext.Brands.Where(item => item.BrandID == model.BrandID).FirstOrDefault();
				if (dbItem == null) return 0;

				dbItem.Brand1 = model.BrandName;
				// Setting the state marks every column for update, so SaveChanges writes the row
				// and returns 1 even when the new name equals the old one.
				dbContext.Entry(dbItem).State = System.Data.Entity.EntityState.Modified;

				return dbContext.SaveChanges();
			}
		}

		public int DeleteBrand(int languageId, BrandViewModel model)
		{
			if (model == null) return 0;

			using (var dbContext = new RenmevikLPTEntities())
			{
				var dbItem = dbContext.Brands.Where(item => item.BrandID == model.BrandID).FirstOrDefault();

				if (dbItem == null) return 0;

				int rowsAffected = 0;

				using (var transaction = dbContext.Database.BeginTransaction())
				{
					try
					{
						dbContext.Brands.Remove(dbItem);
						dbContext.Entry(dbItem).State = System.Data.Entity.EntityState.Deleted;
						// If this throws, rowsAffected stays 0, so callers get 0 both for a
						// missing brand and for a rolled-back delete.
						rowsAffected = dbContext.SaveChanges();

						transaction.Commit();
					}
					catch (Exception e)
					{
						transaction.Rollback();

						DiagLog.Write("BrandsAdminModels.DeleteBrand: " + e.Message);
					}
				}

				return rowsAffected;
			}
		}

		public int ArchiveBrand(int languageId, BrandViewModel model)
		{
			if (model == null) return 0;

			using (var dbContext = new RenmevikLPTEntities())
			{
				var dbItem = dbContext.Brands.Where(item => item.BrandID == model.BrandID).FirstOrDefault();
				if (dbItem == null) return 0;

				// The flag is copied from the model, so the same call either archives or restores
				// a brand.
				dbItem.IsBrandArchived = model.Archived;
				dbContext.Entry(dbItem).State = System.Data.Entity.EntityState.Modified;

				return dbContext.SaveChanges();
			}
		}
	}
}
