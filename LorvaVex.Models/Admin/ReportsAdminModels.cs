/*
 * Runs the admin reports by calling stored procedures and copying their rows into view models.
 * Each report method first turns the "Both" ownership type into null on the caller's model, so the
 * procedure gets no location-type value. It then opens its own context, calls one procedure and
 * copies the rows into a list before the context is disposed. The logon and usage reports use the
 * context's imported procedure functions and write results and totals back onto the model they
 * were given. The three program reports send their filter lists as dbo.IntList table-valued
 * parameters through raw SQL and return the mapped rows.
 */
using LorvaVex.DataLayer;
using LorvaVex.SharedLibrary;
using LorvaVex.ViewModels;
using LorvaVex.ViewModels.Admin;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Core.Objects;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using System.Web;

namespace LorvaVex.Models.Admin
{
    /// <summary>
    /// Holds no fields, and each method creates and disposes its own context, so the methods can be
    /// called in any order on one instance.
    /// </summary>
    public sealed class ReportsAdminModels
    {
        /// <summary>
        /// Returns the property types with their IDs.
        /// </summary>
        /// <returns>Dictionary of type description and type ID.</returns>
        public Dictionary<string, int?> GetPropertyTypes()
        {
            // Values are int? to match the models' MFTypeID, which the report methods may set to
            // null.
            Dictionary<string, int?> propertyDict = new Dictionary<string, int?>();
            propertyDict.Add("Managed", (int)Resources.OwnershipType.Managed);
            propertyDict.Add("Franchised", (int)Resources.OwnershipType.Franchised);
            // "Both" is offered as a real ID here; each report method maps that ID to null before
            // querying.
            propertyDict.Add("Both", (int)Resources.OwnershipType.Both);

            return propertyDict;
        }

        #region Run Logon Report
        /// <summary>
        /// Executes the stored procedure (GetUserLogonCounts), returns list of user logon report results.
        /// </summary>
        /// <returns>UserLogonReportViewModel</returns>
        public UserLogonReportViewModel GetUserLogOnReport(UserLogonReportViewModel logOnModel)
        {
            // Starts empty, so a null procedure result still leaves the model with an empty list
            // and sums of 0, never a null list.
            List<UserLogOnViewModel> userLogOnList = new List<UserLogOnViewModel>();

            // convert to null for sp.
            if (logOnModel.MFTypeID == (int)Resources.OwnershipType.Both)
                logOnModel.MFTypeID = null;

            // The context lives only for this block, so the procedure rows must be copied out
            // before it closes.
            using (RenmevikLPTEntities db = new RenmevikLPTEntities())
            {
                // A null MFTypeID (from "Both") goes to the procedure as is; the start and end
                // dates are passed unchecked.
                ObjectResult<GetUserLogonCounts_Result> rawUserLogOnList = db.GetUserLogonCounts(logOnModel.MFTypeID, logOnModel.StartDate, logOnModel.EndDate);

                if (rawUserLogOnList != null)
                {
                    // ToList reads the ObjectResult once, inside the using block; an ObjectResult
                    // can be enumerated only once and not after the context is disposed. Null
                    // counts become 0, so a row with NumberOfUsers null and TotalLogins 7 gives
                    // UniqueCount 0 and TotalCount 7.
                    userLogOnList = rawUserLogOnList.Select(x => new UserLogOnViewModel()
                    {
                        UserDate = x.UserLogDate,
                        UniqueCount = x.NumberOfUsers ?? 0,
                        TotalCount = x.TotalLogins ?? 0
                    }).ToList();
                }
            }

            // Results and totals are written onto the same model object that is returned. Two days
            // with unique counts 3 and 5 and totals 10 and 12 give SumUniqueCount 8 and
            // SumTotalCount 22; no rows give 0 and 0.
            logOnModel.UserLogOnTotals = userLogOnList;
            logOnModel.SumUniqueCount = userLogOnList.Sum(x => x.UniqueCount);
            logOnModel.SumTotalCount = userLogOnList.Sum(x => x.TotalCount);

            return logOnModel;
        }
        #endregion Run Logon Report

        #region Run Usage Report
        /// <summary>
        /// Executes the stored procedure (GetCategoryUsageCounts), returns list of category usage report results.
        /// </summary>
        /// <returns>UsageReportViewModel</returns>
        public UsageReportViewModel GetUsageReport(int languageID, UsageReportViewModel model)
        {
            // Empty by default for the same reason as in the logon report: a null result still
            // yields an empty list and a zero total.
            List<UsageViewModel> usageList = new List<UsageViewModel>();

            // convert to null for sp.
            if (model.MFTypeID == (int)Resources.OwnershipType.Both)
                model.MFTypeID = null;

            using (RenmevikLPTEntities db = new RenmevikLPTEntities())
            {
                // languageID is passed first, ahead of the ownership filter, the category type and
                // the date range, in the order the imported function takes them.
                ObjectResult<GetCategoryUsageCounts_Result> rawCategoryUsageList = db.GetCategoryUsageCounts(languageID, model.MFTypeID, model.CategoryType, model.StartDate, model.EndDate);

                if (rawCategoryUsageList != null)
                {
                    // Each row's Name becomes the category label, and a null TotalLogins counts as
                    // 0.
                    usageList = rawCategoryUsageList.Select(x => new UsageViewModel()
                    {
                        CategoryItem = x.Name,
                        TotalCount = x.TotalLogins ?? 0
                    }).ToList();
                }
            }

            // Mutates and returns the caller's model; one row with 4 and another with 6 gives
            // SumTotalCount 10.
            model.UsageTotals = usageList;
            model.SumTotalCount = usageList.Sum(x => x.TotalCount);

            return model;
        }
        #endregion Run Usage Report

        #region Run Program Counts
        /// <summary>
        /// Takes seven ID filter lists, none of which may be null because ForEach is called on
        /// each. An empty list sends no table for that filter. Returns a new list; the model is
        /// changed only when its MFTypeID is reset for "Both".
        /// </summary>
        public List<CourseCountViewModel> GetCourseCountReport(int languageID, CourseCountReportViewModel model, List<int> userList, List<int> continentList, List<int> brandList, List<int> levelList, List<int> workareaList, List<int> managementRoleList, List<int> functionList)
        {
            List<CourseCountViewModel> result = new List<CourseCountViewModel>();

            if (model.MFTypeID == (int)Resources.OwnershipType.Both) { model.MFTypeID = null; }

            // Each filter becomes a one-column DataTable named ID, with one row per list entry in
            // list order; duplicates are kept.
            DataTable userTable = new DataTable();
            userTable.Columns.Add("ID");
            userList.ForEach(id => userTable.Rows.Add(new object[] { id }));
            // Structured with TypeName dbo.IntList sends the table as a table-valued parameter; an
            // empty list sets Value to null instead of sending a table with no rows.
            var userSQLParam = new SqlParameter("@UserIDs_in", SqlDbType.Structured)
            {
                TypeName = "dbo.IntList",
                Value = userList.Count == 0 ? null : userTable
            };

            // The same table-and-parameter pattern is repeated for each remaining filter; only the
            // list and the parameter name change.
            DataTable continentTable = new DataTable();
            continentTable.Columns.Add("ID");
            continentList.ForEach(id => continentTable.Rows.Add(new object[] { id }));
            var continentSQLParam = new SqlParameter("@ContinentIDs_in", SqlDbType.Structured)
            {
                TypeName = "dbo.IntList",
                Value = continentList.Count == 0 ? null : continentTable
            };

            DataTable brandTable = new DataTable();
            brandTable.Columns.Add("ID");
            brandList.ForEach(id => brandTable.Rows.Add(new object[] { id }));
            var brandSQLParam = new SqlParameter("@BrandIDs_in", SqlDbType.Structured)
            {
                TypeName = "dbo.IntList",
                Value = brandList.Count == 0 ? null : brandTable
            };

            DataTable levelTable = new DataTable();
            levelTable.Columns.Add("ID");
            levelList.ForEach(id => levelTable.Rows.Add(new object[] { id }));
            var levelSQLParam = new SqlParameter("@EmployeeLevelIDs_in", SqlDbType.Structured)
            {
                TypeName = "dbo.IntList",
                Value = levelList.Count == 0 ? null : levelTable
            };

            DataTable workareaTable = new DataTable();
            workareaTable.Columns.Add("ID");
            workareaList.ForEach(id => workareaTable.Rows.Add(new object[] { id }));
            var workareaSQLParam = new SqlParameter("@WorkAreaIDs_in", SqlDbType.Structured)
            {
                TypeName = "dbo.IntList",
                Value = workareaList.Count == 0 ? null : workareaTable
            };

            DataTable mgtRoleTable = new DataTable();
            mgtRoleTable.Columns.Add("ID");
            managementRoleList.ForEach(id => mgtRoleTable.Rows.Add(new object[] { id }));
            var mgtRoleSQLParam = new SqlParameter("@ManagementRoleIDs_in", SqlDbType.Structured)
            {
                TypeName = "dbo.IntList",
                Value = managementRoleList.Count == 0 ? null : mgtRoleTable
            };

            DataTable functionTable = new DataTable();
            functionTable.Columns.Add("ID");
            functionList.ForEach(id => functionTable.Rows.Add(new object[] { id }));
            // The parameter names here must match the placeholders in the EXEC text below, or SQL
            // Server rejects the call.
            var functionSQLParam = new SqlParameter("@RoleFunctionIDs_in", SqlDbType.Structured)
            {
                TypeName = "dbo.IntList",
                Value = functionList.Count == 0 ? null : functionTable
            };

            // A fresh context per call; the query must be materialized before this block ends.
            using (RenmevikLPTEntities data = new RenmevikLPTEntities())
            {
                // The EXEC text passes the arguments in the procedure's positional order, and
                // SqlQuery binds each placeholder to the SqlParameter of the same name. Result
                // columns are mapped onto CourseCountViewModel properties by name.
                var stats = data.Database.SqlQuery<CourseCountViewModel>(
                    "EXEC GetUserProgramCounts @LocationTypeID_in, @LanguageID_in, @UserIDs_in, @ContinentIDs_in, @BrandIDs_in, @EmployeeLevelIDs_in, @WorkAreaIDs_in, @ManagementRoleIDs_in, @RoleFunctionIDs_in, @UserLogStartDate_in, @UserLogEndDate_in",
                    new SqlParameter("@LocationTypeID_in", model.MFTypeID.HasValue ? (SqlInt32)model.MFTypeID.Value : SqlInt32.Null),
                    new SqlParameter("@LanguageID_in", languageID),
                    userSQLParam, continentSQLParam, brandSQLParam, levelSQLParam, workareaSQLParam, mgtRoleSQLParam, functionSQLParam,
                    new SqlParameter("@UserLogStartDate_in", model.StartDate),
                    new SqlParameter("@UserLogEndDate_in", model.EndDate));

                // The raw query runs only when enumerated, so ToList here executes it while the
                // context is still open.
                if (stats != null) { result = stats.ToList(); }
                return result;
            }
        }
        #endregion Run Program Counts

        #region Run Program List
        /// <summary>
        /// Builds the same inputs as GetCourseCountReport but calls GetUserProgramList and maps
        /// rows to CourseListViewModel. Any change to the filters or parameters has to be made in
        /// both methods.
        /// </summary>
        public List<CourseListViewModel> GetCourseListReport(int languageID, CourseListReportViewModel model, List<int> userList, List<int> continentList, List<int> brandList, List<int> levelList, List<int> workareaList, List<int> managementRoleList, List<int> functionList)
        {
            List<CourseListViewModel> result = new List<CourseListViewModel>();

            if (model.MFTypeID == (int)Resources.OwnershipType.Both) { model.MFTypeID = null; }

            // Same per-filter DataTable and dbo.IntList parameter as in the counts report; empty
            // lists send a null Value.
            DataTable userTable = new DataTable();
            userTable.Columns.Add("ID");
            userList.ForEach(id => userTable.Rows.Add(new object[] { id }));
            var userSQLParam = new SqlParameter("@UserIDs_in", SqlDbType.Structured)
            {
                TypeName = "dbo.IntList",
                Value = userList.Count == 0 ? null : userTable
            };

            DataTable continentTable = new DataTable();
            continentTable.Columns.Add("ID");
            continentList.ForEach(id => continentTable.Rows.Add(new object[] { id }));
            var continentSQLParam = new SqlParameter("@ContinentIDs_in", SqlDbType.Structured)
            {
                TypeName = "dbo.IntList",
                Value = continentList.Count == 0 ? null : continentTable
            };

            DataTable brandTable = new DataTable();
            brandTable.Columns.Add("ID");
            brandList.ForEach(id => brandTable.Rows.Add(new object[] { id }));
            var brandSQLParam = new SqlParameter("@BrandIDs_in", SqlDbType.Structured)
            {
                TypeName = "dbo.IntList",
                Value = brandList.Count == 0 ? null : brandTable
            };

            DataTable levelTable = new DataTable();
            levelTable.Columns.Add("ID");
            levelList.ForEach(id => levelTable.Rows.Add(new object[] { id }));
            var levelSQLParam = new SqlParameter("@EmployeeLevelIDs_in", SqlDbType.Structured)
            {
                TypeName = "dbo.IntList",
                Value = levelList.Count == 0 ? null : levelTable
            };

            DataTable workareaTable = new DataTable();
            workareaTable.Columns.Add("ID");
            workareaList.ForEach(id => workareaTable.Rows.Add(new object[] { id }));
            var workareaSQLParam = new SqlParameter("@WorkAreaIDs_in", SqlDbType.Structured)
            {
                TypeName = "dbo.IntList",
                Value = workareaList.Count == 0 ? null : workareaTable
            };

            DataTable mgtRoleTable = new DataTable();
            mgtRoleTable.Columns.Add("ID");
            managementRoleList.ForEach(id => mgtRoleTable.Rows.Add(new object[] { id }));
            var mgtRoleSQLParam = new SqlParameter("@ManagementRoleIDs_in", SqlDbType.Structured)
            {
                TypeName = "dbo.IntList",
                Value = managementRoleList.Count == 0 ? null : mgtRoleTable
            };

            DataTable functionTable = new DataTable();
            functionTable.Columns.Add("ID");
            functionList.ForEach(id => functionTable.Rows.Add(new object[] { id }));
            var functionSQLParam = new SqlParameter("@RoleFunctionIDs_in", SqlDbType.Structured)
            {
                TypeName = "dbo.IntList",
                Value = functionList.Count == 0 ? null : functionTable
            };

            // Context scoped to this call; rows are copied out before disposal.
            using (RenmevikLPTEntities data = new RenmevikLPTEntities())
            {
                // The placeholder order is identical to the counts report and must follow
                // GetUserProgramList's parameter order.
                var stats = data.Database.SqlQuery<CourseListViewModel>(
                    "EXEC GetUserProgramList @LocationTypeID_in, @LanguageID_in, @UserIDs_in, @ContinentIDs_in, @BrandIDs_in, @EmployeeLevelIDs_in, @WorkAreaIDs_in, @ManagementRoleIDs_in, @RoleFunctionIDs_in, @UserLogStartDate_in, @UserLogEndDate_in",
                    new SqlParameter("@LocationTypeID_in", model.MFTypeID.HasValue ? (SqlInt32)model.MFTypeID.Value : SqlInt32.Null),
                    new SqlParameter("@LanguageID_in", languageID),
                    userSQLParam, continentSQLParam, brandSQLParam, levelSQLParam, workareaSQLParam, mgtRoleSQLParam, functionSQLParam,
                    new SqlParameter("@UserLogStartDate_in", model.StartDate),
                    new SqlParameter("@UserLogEndDate_in", model.EndDate));

                // Enumerating here runs the procedure; an empty result gives an empty list.
                if (stats != null) { result = stats.ToList(); }
                return result;
            }
        }
        #endregion Run Program List

        #region Run Program Associations Report
        /// <summary>
        /// Has no user filter. Instead it takes a title search and a starting and ending program ID
        /// from the model, each of which may be null. The six filter lists must be non-null.
        /// </summary>
        public List<AssociationsViewModel> GetAssociationsReport(int languageID, AssociationsReportViewModel model, List<int> continentList, List<int> brandList, List<int> levelList, List<int> workareaList, List<int> managementRoleList, List<int> functionList)
        {
            List<AssociationsViewModel> result = new List<AssociationsViewModel>();

            if (model.MFTypeID == (int)Resources.OwnershipType.Both) { model.MFTypeID = null; }

            // Each filter list becomes a one-column ID table, with one row per entry; an empty
            // list sends null instead of a table.
            DataTable continentTable = new DataTable();
            continentTable.Columns.Add("ID");
            continentList.ForEach(id => continentTable.Rows.Add(new object[] { id }));
            var continentSQLParam = new SqlParameter("@ContinentIDs_in", SqlDbType.Structured)
            {
                TypeName = "dbo.IntList",
                Value = continentList.Count == 0 ? null : continentTable
            };

            DataTable brandTable = new DataTable();
            brandTable.Columns.Add("ID");
            brandList.ForEach(id => brandTable.Rows.Add(new object[] { id }));
            var brandSQLParam = new SqlParameter("@BrandIDs_in", SqlDbType.Structured)
            {
                TypeName = "dbo.IntList",
                Value = brandList.Count == 0 ? null : brandTable
            };

            DataTable levelTable = new DataTable();
            levelTable.Columns.Add("ID");
            levelList.ForEach(id => levelTable.Rows.Add(new object[] { id }));
            var levelSQLParam = new SqlParameter("@EmployeeLevelIDs_in", SqlDbType.Structured)
            {
                TypeName = "dbo.IntList",
                Value = levelList.Count == 0 ? null : levelTable
            };

            DataTable workareaTable = new DataTable();
            workareaTable.Columns.Add("ID");
            workareaList.ForEach(id => workareaTable.Rows.Add(new object[] { id }));
            var workareaSQLParam = new SqlParameter("@WorkAreaIDs_in", SqlDbType.Structured)
            {
                TypeName = "dbo.IntList",
                Value = workareaList.Count == 0 ? null : workareaTable
            };

            DataTable mgtRoleTable = new DataTable();
            mgtRoleTable.Columns.Add("ID");
            managementRoleList.ForEach(id => mgtRoleTable.Rows.Add(new object[] { id }));
            var mgtRoleSQLParam = new SqlParameter("@ManagementRoleIDs_in", SqlDbType.Structured)
            {
                TypeName = "dbo.IntList",
                Value = managementRoleList.Count == 0 ? null : mgtRoleTable
            };

            DataTable functionTable = new DataTable();
            functionTable.Columns.Add("ID");
            functionList.ForEach(id => functionTable.Rows.Add(new object[] { id }));
            var functionSQLParam = new SqlParameter("@RoleFunctionIDs_in", SqlDbType.Structured)
            {
                TypeName = "dbo.IntList",
                Value = functionList.Count == 0 ? null : functionTable
            };

            // Fresh context per call, disposed once the rows are listed.
            using (RenmevikLPTEntities data = new RenmevikLPTEntities())
            {
                // The order differs from the program reports: @ProgramTitle_in comes third, and
                // the two program-ID bounds replace the date range at the end.
                var stats = data.Database.SqlQuery<AssociationsViewModel>(
                    "EXEC GetProgramsAssociations @LocationTypeID_in, @LanguageID_in, @ProgramTitle_in, @ContinentIDs_in, @BrandIDs_in, @EmployeeLevelIDs_in, @WorkAreaIDs_in, @ManagementRoleIDs_in, @RoleFunctionIDs_in, @StartingProgramID_in, @EndingProgramID_in",
                    new SqlParameter("@LocationTypeID_in", model.MFTypeID.HasValue ? (SqlInt32)model.MFTypeID.Value : SqlInt32.Null),
                    new SqlParameter("@LanguageID_in", languageID),
                    new SqlParameter("@ProgramTitle_in", model.CourseTitleSearch != null ? model.CourseTitleSearch : SqlString.Null),
                    continentSQLParam, brandSQLParam, levelSQLParam, workareaSQLParam, mgtRoleSQLParam, functionSQLParam,
                    new SqlParameter("@StartingProgramID_in", model.StartCourseID != null ? model.StartCourseID : SqlString.Null),
                    new SqlParameter("@EndingProgramID_in", model.EndCourseID != null ? model.EndCourseID : SqlString.Null));

                // ToList runs the procedure inside the using block and returns the mapped rows.
                if (stats != null) { result = stats.ToList(); }
                return result;
            }
        }
        #endregion Run Program Associations Report
    }
}
