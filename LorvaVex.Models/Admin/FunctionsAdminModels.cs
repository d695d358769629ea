/*
 * Reads and changes role functions and their links to continents, brands and employee levels for
 * an admin screen. Each method opens its own RenmevikLPTEntities context and disposes it before
 * returning, so no state carries over between calls. Reads use a mapped database function, entity
 * queries or a raw SQL view query. Inserts and updates pass the three link lists to stored
 * procedures as table-valued parameters. Deletes and archiving go through entity change tracking.
 * Insert, update and delete failures are written to DiagLog and come back as 0.
 */
using LorvaVex.DataLayer;
using LorvaVex.SharedLibrary;
using static LorvaVex.SharedLibrary.Resources;
using LorvaVex.ViewModels.LearningPlan;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using System.Linq;
using System.Linq.Expressions;

namespace LorvaVex.Models.Admin
{
    public sealed class FunctionsAdminModels
    {
        /// <summary>
        /// Returns the functions for one language, mapped to view models; if the query returns
        /// null, the result is an empty list.
        /// </summary>
        public List<FunctionViewModel> GetAllFunctions(int languageId)
        {
            using (var _db = new RenmevikLPTEntities())
            {
                var result = new List<FunctionViewModel>();
                var queryResult = _db.GetAllRoleFunctions(languageId);
                if (queryResult != null)
                {
                    result = queryResult.Select(x => new FunctionViewModel()
                    {
                        Archived = x.IsRoleFunctionArchived,
                        FunctionID = x.RoleFunctionID,
                        FunctionName = x.RoleFunction,
                        HasDependencies = x.HasDependencies
                    }).ToList();
                }
                return result;
            }
        }

        /// <summary>
        /// Returns the IDs of the continents, brands or levels linked to one function; any other
        /// JobAreas value leaves the list empty.
        /// </summary>
        public List<int> GetFunctionAreaData(int languageId, JobAreas areaType, int functionId)
        {
            using (var _db = new RenmevikLPTEntities())
            {
                var result = new List<int>();
                switch(areaType)
                {
                    // The Continent case reads continents, which is the region a function is
                    // linked to.
                    case JobAreas.Continent:
                        // ToList runs the query and loads the matching entities, so the ID
                        // projection after it runs in memory.
                        result = _db.Continents.Where(x => x.RoleFunctions.Any(y => y.RoleFunctionID == functionId)).ToList().Select(x => x.ContinentID).ToList();
                        break;
                    case JobAreas.Brand:
                        result = _db.Brands.Where(x => x.RoleFunctions.Any(y => y.RoleFunctionID == functionId)).ToList().Select(x => x.BrandID).ToList();
                        break;
                    case JobAreas.Level:
                        result = _db.EmployeeLevels.Where(x => x.RoleFunctions.Any(y => y.RoleFunctionID == functionId)).ToList().Select(x => x.EmployeeLevelID).ToList();
                        break;
                } 
                return result;
            }
        }

        /// <summary>
        /// Returns the distinct IDs of functions that have a row in the view matching the language
        /// and at least one ID from each of the three lists.
        /// </summary>
        public List<int> GetFunctionsByCategory(int languageId, List<int> continentIDs, List<int> brandIDs, List<int> levelIDs)
        {
            using (var _db = new RenmevikLPTEntities())
            {
                var result = new List<int>();
                // A function needs a continent, a brand and a level, so an empty list matches none.
                if (new[] { continentIDs, brandIDs, levelIDs }.Any(ids => ids == null || ids.Count == 0)) return result;
                // The IDs are joined into comma lists for the IN clauses, so continentIDs 1 and 2
                // become "1,2" and the filter reads ContinentID in (1,2).
                var continentList = string.Join(",", continentIDs);
                var brandList = string.Join(",", brandIDs);
                var levelList = string.Join(",", levelIDs);
                // DISTINCT keeps each function once even when it matches several continent, brand
                // and level combinations.
                var query = _db.Database.SqlQuery<int>("SELECT distinct RoleFunctionID FROM dbo.vw_BrandRoleFunctions where LanguageID = " + languageId + 
                    " and ContinentID in ("+ continentList+") and BrandID in ("+brandList+") and EmployeeLevelID in ("+levelList+")");
                if (query != null)
                {
                    result = query.ToList();
                }
                return result;
            }
        }

        /// <summary>
        /// Creates a function and its links through a stored procedure and returns the first
        /// integer the procedure selects. The result is 0 when the model is null, when the name
        /// already exists in that language, when the procedure returns no rows, or when any step
        /// throws.
        /// </summary>
        public int InsertFunction(int languageId, FunctionViewModel model, List<int> continentList, List<int> brandList, List<int> levelList)
        {
            if (model == null) return 0;
            using (var _db = new RenmevikLPTEntities())
            {
                // The name check ignores case, so "Sales" blocks "sales" in the same language, but
                // the same name in another language is allowed.
                var functionExists = _db.RoleFunctionsTranslations.Where(item => item.LanguageID == languageId && item.RoleFunction.ToLower() == model.FunctionName.ToLower()).FirstOrDefault();
                if (functionExists != null) return 0;
               
                var result = 0;                
                try
                {                    
                    // Each list becomes a one-column DataTable named ID; a null list throws here
                    // and ends in the catch, so the result stays 0.
                    var continentsTable = new DataTable();
                    continentsTable.Columns.Add("ID");
                    continentList.ForEach(id => continentsTable.Rows.Add(id));
                    var continentParam = new SqlParameter("@ContinentIDs_in", System.Data.SqlDbType.Structured);
                    // TypeName must match the table type the procedure declares for the parameter,
                    // or the call fails.
                    continentParam.TypeName = "dbo.IntList";
                    continentParam.Value = continentsTable;

                    var brandsTable = new DataTable();
                    brandsTable.Columns.Add("ID");
                    brandList.ForEach(id => brandsTable.Rows.Add(id));
                    var brandParam = new SqlParameter("@BrandIDs_in", System.Data.SqlDbType.Structured);
                    brandParam.TypeName = "dbo.IntList";
                    brandParam.Value = brandsTable;

                    var levelsTable = new DataTable();
                    levelsTable.Columns.Add("ID");
                    levelList.ForEach(id => levelsTable.Rows.Add(id));
                    var levelParam = new SqlParameter("@EmployeeLevelIDs_in", System.Data.SqlDbType.Structured);
                    levelParam.TypeName = "dbo.IntList";
                    levelParam.Value = levelsTable;

                    // FirstOrDefault yields 0 when the procedure selects no row.
                    result = _db.Database.SqlQuery<int>("EXEC InsertRoleFunction @RoleFunction_in, @LanguageID_in, @ContinentIDs_in, @BrandIDs_in, @EmployeeLevelIDs_in", 
                        new SqlParameter("@RoleFunction_in", model.FunctionName), new SqlParameter("@LanguageID_in", languageId), continentParam, brandParam, levelParam).FirstOrDefault();
                }
                catch(Exception ex)
                {
                    // Only the message is logged, and the caller sees only the 0 result.
                    DiagLog.Write("FunctionsAdminModels.InsertFunction: " + ex.Message);
                }
                return result;
            }
        }

        /// <summary>
        /// Works like InsertFunction but calls UpdateRoleFunction for an existing ID. It returns 0
        /// when the function has no translation in the given language, so a function cannot be
        /// renamed in a language it lacks.
        /// </summary>
        public int UpdateFunction(int languageId, FunctionViewModel model, List<int> continentList, List<int> brandList, List<int> levelList)
        {
            if (model == null) return 0;
            using (var _db = new RenmevikLPTEntities())
            {
                var functionExists = _db.RoleFunctionsTranslations.Where(item => item.LanguageID == languageId && item.RoleFunctionID == model.FunctionID).FirstOrDefault();
                if (functionExists == null) return 0;

                var result = 0;
                try
                {
                    var continentsTable = new DataTable();
                    continentsTable.Columns.Add("ID");
                    continentList.ForEach(id => continentsTable.Rows.Add(id));
                    var continentParam = new SqlParameter("@ContinentIDs_in", System.Data.SqlDbType.Structured);
                    continentParam.TypeName = "dbo.IntList";
                    continentParam.Value = continentsTable;

                    var brandsTable = new DataTable();
                    brandsTable.Columns.Add("ID");
                    brandList.ForEach(id => brandsTable.Rows.Add(id));
                    var brandParam = new SqlParameter("@BrandIDs_in", System.Data.SqlDbType.Structured);
                    brandParam.TypeName = "dbo.IntList";
                    brandParam.Value = brandsTable;

                    var levelsTable = new DataTable();
                    levelsTable.Columns.Add("ID");
                    levelList.ForEach(id => levelsTable.Rows.Add(id));
                    var levelParam = new SqlParameter("@EmployeeLevelIDs_in", System.Data.SqlDbType.Structured);
                    levelParam.TypeName = "dbo.IntList";
                    levelParam.Value = levelsTable;

                    // The function ID is the first procedure argument, ahead of the name, language
                    // and three lists, in the order the EXEC text names them.
                    result = _db.Database.SqlQuery<int>("EXEC UpdateRoleFunction @RoleFunctionID_in, @RoleFunction_in, @LanguageID_in, @ContinentIDs_in, @BrandIDs_in, @EmployeeLevelIDs_in", new SqlParameter("@RoleFunctionID_in", model.FunctionID),
                        new SqlParameter("@RoleFunction_in", model.FunctionName), new SqlParameter("@LanguageID_in", languageId), continentParam, brandParam, levelParam).FirstOrDefault();
                }
                catch (Exception ex)
                {
                    DiagLog.Write("FunctionsAdminModels.UpdateFunction: " + ex.Message);
                }
                return result;
            }
        }

        /// <summary>
        /// Removes one function and its translation for the given language, inside one transaction.
        /// It returns the row count of the second save, or 0 when either row is missing or a save
        /// throws.
        /// </summary>
        public int DeleteFunction(int languageId, FunctionViewModel model)
        {
            if (model == null) return 0;
            RoleFunction roleFunction = null;
            RoleFunctionsTranslation roleFunctionTranslation = null;

            using (var _db = new RenmevikLPTEntities())
            {
                roleFunction = _db.RoleFunctions.Where(item => item.RoleFunctionID == model.FunctionID).FirstOrDefault();
                // Both rows must exist before anything is removed; a function with no translation
                // in this language is left untouched.
                roleFunctionTranslation = _db.RoleFunctionsTranslations.Where(item => item.LanguageID == languageId && item.RoleFunctionID == model.FunctionID).FirstOrDefault();
                if (roleFunction == null || roleFunctionTranslation == null) return 0;

                var result = 0;
                // The transaction spans both saves, so a failure after the translation is gone
                // rolls that removal back too.
                using(var transaction = _db.Database.BeginTransaction())
                {
                    try
                    {
                        _db.RoleFunctionsTranslations.Remove(roleFunctionTranslation);
                        _db.Entry(roleFunctionTranslation).State = System.Data.Entity.EntityState.Deleted;
                        // The translation is saved first, before the function row it refers to is
                        // removed.
                        _db.SaveChanges();

                        _db.RoleFunctions.Remove(roleFunction);
                        _db.Entry(roleFunction).State = System.Data.Entity.EntityState.Deleted;
                        result = _db.SaveChanges();

                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        DiagLog.Write("FunctionsAdminModels.DeleteFunction: " + ex.Message);
                        // Rollback discards the translation removal, and result keeps whatever it
                        // held before the throw.
                        transaction.Rollback();
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Sets the archived flag from the model and returns the number of rows saved, or 0 when
        /// the model is null or the function is missing. It does not catch exceptions, unlike the
        /// methods above.
        /// </summary>
        public int ArchiveFunction(int languageId, FunctionViewModel model)
        {
            if (model == null) return 0;

            using (var _db = new RenmevikLPTEntities())
            {
                RoleFunction roleFunction = _db.RoleFunctions.Where(item => item.RoleFunctionID == model.FunctionID).FirstOrDefault();
                if (roleFunction == null) return 0;

                // The flag is copied as given, so the same method both archives and restores a
                // function.
                roleFunction.IsRoleFunctionArchived = model.Archived;
                _db.Entry(roleFunction).State = System.Data.Entity.EntityState.Modified;
                return _db.SaveChanges();
            }
        }
    }
}
