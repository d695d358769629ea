/*
 * Reads and writes user records and logs the choices a user makes, with each method opening its
 * own database context. Users are looked up by EID for reading, inserting and logging, and by
 * UserID for the admin flag update. Write methods return 0 when nothing is done: a missing model,
 * an EID already taken or unknown, or an exception while logging selections. LogUserSelections
 * passes the selected function and program IDs to the InsertUserLog procedure as table-valued
 * parameters.
 */
using LorvaVex.DataLayer;
using LorvaVex.ViewModels.Home;
using LorvaVex.ViewModels.LearningPlan;
using LorvaVex.SharedLibrary;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using System.Web;

namespace LorvaVex.Models
{
    public sealed class UserModels
    {
        /// <summary>
        /// When no user has this EID, the returned model holds only default values, for example a
        /// UserID of 0.
        /// </summary>
        public UserViewModel GetUser(string EID)
        {
            using (RenmevikLPTEntities db = new RenmevikLPTEntities())
            {
                UserViewModel model = new UserViewModel();
                var item = db.Users
                    .Where(i => i.EID == EID)
                    .FirstOrDefault();
                if (item != null)
                {
                    model = new UserViewModel()
                    {
                        UserID = item.UserID,
                        EID = EID,
                        IsAdmin = item.IsUserAdministrator,
                        ManagedFranchised = item.LocationTypeID
                    };
                }

                return model;
            }

        }
        /// <summary>
        /// Returns 0 for a null model or an EID that already exists; otherwise it adds the user and
        /// returns the SaveChanges count.
        /// </summary>
        public int InsertUser(UserViewModel model)
        {
            if (model == null)
                return 0;

            using (RenmevikLPTEntities db = new RenmevikLPTEntities())
            {
                var user = db.Users.Where(i => i.EID == model.EID).FirstOrDefault();

                if (user != null)
                {
                    return 0;
                }

                // New users start as Franchised and non-administrator, whatever the incoming
                // model's IsAdmin or ManagedFranchised values are.
                var newUser = new User()
                {
                    EID = model.EID,
                    LocationTypeID = (int)Resources.OwnershipType.Franchised,
                    IsUserAdministrator = false
                };

                db.Users.Add(newUser);

                return db.SaveChanges();
            }
        }

        public int LogUserSelections(string EID, UserSelectionsViewModel model)
        {
            if (model == null)
                return 0;

            using (RenmevikLPTEntities db = new RenmevikLPTEntities())
            {
                var user = db.Users.Where(i => i.EID == EID).FirstOrDefault();

                if (user == null)
                {
                    return 0;
                }

                // Stays 0 if the procedure throws or returns no rows, which callers see the same
                // way as an unknown EID.
                int logID = 0;
                try
                {
                    // Each selected FunctionID becomes one row in a single-column table matching
                    // the dbo.IntList type, so the procedure receives all IDs in one structured
                    // parameter.
                    var rolefunctionsTable = new DataTable();
                    rolefunctionsTable.Columns.Add("ID");
                    model.FunctionList.ForEach(item =>
                        {
                            rolefunctionsTable.Rows.Add(item.FunctionID);
                        }
                    );

                    var _roleFunctionIDs_in = new SqlParameter("@RoleFunctionIDs_in", SqlDbType.Structured);
                    _roleFunctionIDs_in.TypeName = "dbo.IntList";
                    _roleFunctionIDs_in.Value = rolefunctionsTable;

                    var programsTable = new DataTable();
                    programsTable.Columns.Add("ID");
                    model.ProgramList.ForEach(item =>
                    {
                        programsTable.Rows.Add(item.ProgramID);
                    }
                    );

                    var _programIDs_in = new SqlParameter("@ProgramIDs_in", SqlDbType.Structured);
                    _programIDs_in.TypeName = "dbo.IntList";
                    _programIDs_in.Value = programsTable;

                    var workareaId = model.Workarea.WorkareaID;
                    int? managementRoleID = null;
                    // A case-insensitive match on the workarea type, for example "Hotel
                    // Management", also sends the workarea ID as the management role; otherwise
                    // that parameter is SQL NULL.
                    if (model.Workarea.WorkareaType.ToLower().Contains("management"))
                    {
                        managementRoleID = workareaId;
                    }

                    // The values are bound by position in the EXEC text, so their order must match
                    // the procedure's signature; FirstOrDefault takes the first integer the
                    // procedure selects as the new log ID.
                    logID = db.Database.SqlQuery<int>("EXEC InsertUserLog @UserID_in, @LocationTypeID_in, @ContinentID_in, @BrandID_in, @EmployeeLevelID_in, @WorkareaID_in, @ManagementRoleID_in, @RoleFunctionIDs_in, @ProgramIDs_in"
                   , new SqlParameter("@UserID_in", user.UserID)
                   , new SqlParameter("@LocationTypeID_in", model.Ownership.OwnershipID)
                   , new SqlParameter("@ContinentID_in", model.Continent.ContinentID)
                   , new SqlParameter("@BrandID_in", model.Brand.BrandID)
                   , new SqlParameter("@EmployeeLevelID_in", model.Level.LevelID)
                   , new SqlParameter("@WorkareaID_in", model.Workarea.WorkareaID)
                   , new SqlParameter("@ManagementRoleID_in", managementRoleID.HasValue ? managementRoleID.Value : SqlInt32.Null)
                   , _roleFunctionIDs_in
                   , _programIDs_in
                ).FirstOrDefault();
                }
                catch (Exception ex)
                {
                    // Any failure, including a null list or nested selection in the model, ends
                    // here and leaves logID at 0.
                    DiagLog.Write("UserModels.LogUserSelections: " + ex.Message);
                }

                return logID;
            }
        }

        public List<UserViewModel> GetUsers()
        {
            using (RenmevikLPTEntities db = new RenmevikLPTEntities())
            {
                List<UserViewModel> model = new List<UserViewModel>();
                // Loads every user row into memory; the projection and the EID ordering then run
                // in LINQ to Objects.
                var items = db.Users
                    .Select(item => item)
                    .ToList();
                if (items != null)
                {
                    model = (from x in items
                             select new UserViewModel()
                             {
                                 UserID = x.UserID,
                                 EID = x.EID,
                                 IsAdmin = x.IsUserAdministrator,
                                 ManagedFranchised = x.LocationTypeID
                             }).OrderBy(x => x.EID).ToList();
                }

                return model;
            }

        }

        public int UpdateAdminUser(UserViewModel model)
        {
            using (RenmevikLPTEntities db = new RenmevikLPTEntities())
            {
                var user = db.Users
                   .Where(item => item.UserID == model.UserID)
                .FirstOrDefault();

                if (user == null)
                {
                    return 0;
                }

                // Only the administrator flag is copied from the model; setting the state to
                // Modified makes Entity Framework write all of the user's columns, not just this
                // one.
                user.IsUserAdministrator = model.IsAdmin;
                db.Entry(user).State = System.Data.Entity.EntityState.Modified;

                return db.SaveChanges();
            }
        }
    }
}
