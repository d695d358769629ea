/*
 * Backs the course (program) admin screens: it reads timing units, searches courses, reads a
 * course's mapping, and inserts, updates, archives and deletes courses and replaces their
 * mappings. Searches and writes go through stored procedures via Entity Framework's raw SQL calls,
 * and list filters are sent as table-valued parameters built from DataTables. GetCourses merges
 * the several rows a program can return, one per location type, into a single view model with " /
 * "-joined display text. Each method opens and disposes its own RenmevikLPTEntities context, and
 * the class keeps no state between calls. Write methods return 0 when the input or target row is
 * missing and, except ArchiveCourse, when the procedure throws, since the exception is logged and
 * swallowed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using System.Web;
using System.Data.Entity;
using LorvaVex.DataLayer;
using LorvaVex.SharedLibrary;
using LorvaVex.ViewModels.Admin;

namespace LorvaVex.Models.Admin
{
    /// <summary>
    /// Has no fields, so the order of calls doesn't matter and each method can be used on its own.
    /// </summary>
    public sealed class CoursesAdminModels
    {
        #region Read operations

        /// <summary>
        /// Returns the timing units translated into the given language, sorted by TimingUnitID; a
        /// language with no translations gives an empty list.
        /// </summary>
        public List<TimingUnitViewModel> GetTimingUnits(int languageId)
        {
            var list = new List<TimingUnitViewModel>();

            using (var context = new RenmevikLPTEntities())
            {
                // The anonymous projection keeps the SQL SELECT to two columns; the view models
                // are built in memory after ToList.
                var results = context.TimingUnitsTranslations
                    .Where(item => item.LanguageID == languageId)
                    .OrderBy(item => item.TimingUnitID)
                    .Select(item => new { item.TimingUnitID, item.TimingUnit })
                    .ToList();

                if (results != null)
                {
                    list = results.Select(x =>
                        new TimingUnitViewModel
                        {
                            TimingUnitID = x.TimingUnitID,
                            TimingUnit = x.TimingUnit
                        }).ToList();
                }
            }

            return list;
        }

        /// <summary>
        /// Runs GetProgramsAdmin with the search filters and collapses its rows into one
        /// AddEditCourseViewModel per ProgramID. functionList must not be null, because ForEach is
        /// called on it.
        /// </summary>
        public List<AddEditCourseViewModel> GetCourses(int languageId, ManageCoursesViewModel model, 
                int? continentId, int? brandId, int? levelId, int? workareaId, int? managementRoleId, List<int> functionList)
        {
            var list = new List<AddEditCourseViewModel>();

            // Both is turned into null on the caller's own model object, so the caller sees this
            // change after the call returns.
            if (model.MFTypeID == (int)Resources.OwnershipType.Both) { model.MFTypeID = null; };

            // Function list to datatable
            var functionTable = new DataTable();
            functionTable.Columns.Add("ID");
            // Each ID becomes one row of a single-column table, which is the shape the dbo.IntList
            // table type is given here.
            functionList.ForEach(id => functionTable.Rows.Add(id));

            // An empty function list is sent as a null value instead of an empty table, so the
            // procedure gets no rows to filter on. UpdateCourseMappings always sends the table.
            var functionIDs = new SqlParameter("@RoleFunctionIDs_in", SqlDbType.Structured)
            {
                TypeName = "dbo.IntList",
                Value = (functionList.Count == 0 ? null : functionTable)
            };

            using (var context = new RenmevikLPTEntities())
            {
                // Missing filters are sent as SqlString.Null or SqlInt32.Null instead of plain
                // null, because ADO.NET does not send a parameter whose Value is null and the EXEC
                // would then fail for a missing argument. The query is deferred and only runs at
                // ToList below.
                var results = context.Database.SqlQuery<AddEditCourseViewModel>("EXEC GetProgramsAdmin " +
                    "@LanguageID_in, @StartingProgramID_in, @EndingProgramID_in, @ProgramTitle_in, " +
                    "@ContinentID_in, @BrandID_in, @EmployeeLevelID_in, @WorkAreaID_in, @ManagementRoleID_in, " +
                    "@RoleFunctionIDs_in",
                    new SqlParameter("@LanguageID_in", languageId),
                    new SqlParameter("@StartingProgramID_in", model.StartCourseID ?? SqlString.Null),
                    new SqlParameter("@EndingProgramID_in", model.EndCourseID ?? SqlString.Null),
                    new SqlParameter("@ProgramTitle_in", model.CourseTitleSearch ?? SqlString.Null),
                    new SqlParameter("@ContinentID_in", continentId ?? SqlInt32.Null),
                    new SqlParameter("@BrandID_in", brandId ?? SqlInt32.Null),
                    new SqlParameter("@EmployeeLevelID_in", levelId ?? SqlInt32.Null),
                    new SqlParameter("@WorkAreaID_in", workareaId ?? SqlInt32.Null),
                    new SqlParameter("@ManagementRoleID_in", managementRoleId ?? SqlInt32.Null),
                    functionIDs
                );

                if (results != null)
                {
                    // The row-by-row merge only works if the procedure returns all rows of a
                    // program next to each other, because a group ends as soon as the next row's
                    // ProgramID differs.
                    var item = new AddEditCourseViewModel();
                    var rows = results.ToList();
                    // False at the start of each program group, so the shared program fields come
                    // from its first row only.
                    bool setItemProperties = false;

                    for (int i = 0; i < rows.Count; i++)
                    {
                        var x = rows[i];

                        if (!setItemProperties)
                        {
                            setItemProperties = true;
                            item.ProgramID = x.ProgramID;
                            item.Archived = x.IsProgramArchived;
                            item.HasDependencies = x.HasDependencies;
                            item.ProgramTitle = x.ProgramTitle;
                            item.ProgramAdditionalDetails = x.ProgramAdditionalDetails;
                            item.ProgramLink = x.ProgramLink;
                            item.LocationTypeID = x.LocationTypeID;

                            // set timing value and display to null if 0 or less, or 365
                            item.ProgramTimingDisplay = (x.ProgramTiming <= 0 || x.ProgramTiming == (int)Resources.TimingUnits.Annually ? null : x.ProgramTiming.ToString());

                            // The special timing values replace the unit text with a fixed label;
                            // any other timing uses the translated unit returned with the row.
                            switch (x.ProgramTiming)
                            {
                                case (int)Resources.TimingUnits.Continuous:
                                    item.TimingUnit = "As Needed";
                                    break;
                                case (int)Resources.TimingUnits.Immediate:
                                    item.TimingUnit = "Due Immediately";
                                    break;
                                case (int)Resources.TimingUnits.Annually:
                                    item.TimingUnit = "12+ Months";
                                    break;
                                default:
                                    item.TimingUnit = x.TimingUnit;
                                    break;
                            }
                        }

                        // combine text for both managed/franchised settings
                        if (item.LocationType != null)
                        {
                            // Reached on the second and later rows of a program. Two rows with
                            // location types A and B end as "A / B".
                            item.LocationType = item.LocationType + " / " + x.LocationType;
                            // A LocationTypeID of 0 marks a course shown for more than one
                            // location type; the real per-type values stay in the Managed and
                            // Franchised fields set below.
                            item.LocationTypeID = 0;

                            // set timing value and display for both settings
                            item.ProgramTimingDisplay = item.ProgramTimingDisplay + (x.ProgramTiming <= 0 || x.ProgramTiming == (int)Resources.TimingUnits.Annually ? null : " / " + x.ProgramTiming);

                            switch (x.ProgramTiming)
                            {
                                case (int)Resources.TimingUnits.Continuous:
                                    item.TimingUnit += " / As Needed";
                                    break;
                                case (int)Resources.TimingUnits.Immediate:
                                    item.TimingUnit += " / Due Immediately";
                                    break;
                                case (int)Resources.TimingUnits.Annually:
                                    item.TimingUnit += " / 12+ Months";
                                    break;
                                default:
                                    // Example: units "Days" then "Weeks" become "Days / Weeks"; a
                                    // special timing adds its fixed label instead.
                                    item.TimingUnit = item.TimingUnit + " / " + x.TimingUnit;
                                    break;
                            }
                        }
                        else
                        {
                            // The first row of a group lands here because a new item starts with a
                            // null LocationType. If that row's LocationType is null, the next row
                            // overwrites it instead of joining with " / ".
                            item.LocationType = x.LocationType;
                        }

                        // Timings are also stored per location type so the edit form can show
                        // Managed and Franchised values separately. A row with any other
                        // LocationTypeID adds only to the joined display text.
                        if (x.LocationTypeID == (int)Resources.OwnershipType.Managed)
                        {
                            item.ManagedProgramTiming = x.ProgramTiming;
                            item.ManagedTimingUnitID = x.TimingUnitID;
                        }
                        else if (x.LocationTypeID == (int)Resources.OwnershipType.Franchised)
                        {
                            item.FranchisedProgramTiming = x.ProgramTiming;
                            item.FranchisedTimingUnitID = x.TimingUnitID;
                        }

                        // Closes the group on the last row, or when the next row belongs to
                        // another program. The item is added and a fresh one is started for the
                        // next group. For rows with ProgramIDs 5, 5, 8 this closes groups at the
                        // second and third rows.
                        if ((i == rows.Count - 1) ||
                            ((i < rows.Count - 1) && (x.ProgramID != rows[i + 1].ProgramID)))
                        {
                            list.Add(item);

                            item = new AddEditCourseViewModel();
                            setItemProperties = false;
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Reads a program's mapping from GetProgramMapping, where each column holds IDs joined
        /// with '|'. With no rows, an empty view model is returned.
        /// </summary>
        public AddEditCourseMappingViewModel GetCourseMapping(int programId)
        {
            var item = new AddEditCourseMappingViewModel();

            using (var context = new RenmevikLPTEntities())
            {
                var results = context.Database.SqlQuery<CourseMappingViewModel>(
                    "EXEC GetProgramMapping @ProgramID_in",
                    new SqlParameter("@ProgramID_in", programId));

                if (results != null)
                {
                    var rows = results.ToList();

                    // Each row overwrites every property, so if more than one row comes back, the
                    // values from the last row are kept.
                    foreach (var mapping in rows)
                    {
                        // Example: "1|3" becomes [1, 3]. A null column gives a null list, not an
                        // empty one. An empty string or a non-numeric part makes Convert.ToInt32
                        // throw FormatException, which is not caught here.
                        item.ContinentIDs = mapping.Continents == null ? null :
                            mapping.Continents.Split('|').Select(x => Convert.ToInt32(x)).ToList();

                        item.BrandIDs = mapping.Brands == null ? null :
                            mapping.Brands.Split('|').Select(x => Convert.ToInt32(x)).ToList();

                        item.LevelIDs = mapping.EmployeeLevels == null ? null :
                            mapping.EmployeeLevels.Split('|').Select(x => Convert.ToInt32(x)).ToList();

                        if (mapping.WorkAreas != null)
                        {
                            // Each '|' entry is a comma-separated triple of type, work area ID and
                            // level ID, in that order.
                            var workareaList = mapping.WorkAreas.Split('|');
                            item.LevelWorkareaList = new List<LevelWorkareaViewModel>();

                            foreach (var f in workareaList)
                            {
                                // A work area entry with fewer than three comma parts throws
                                // IndexOutOfRangeException when the pair is indexed.
                                string[] pair = f.Split(',');
                                item.LevelWorkareaList.Add(new LevelWorkareaViewModel
                                {
                                    LevelID = Convert.ToInt32(pair[2]),
                                    WorkareaID = Convert.ToInt32(pair[1]),
                                    WorkareaType = pair[0]
                                });
                            };

                            // Example: "x,7,2|y,4,1" becomes (level 1, area 4) then (level 2, area
                            // 7).
                            item.LevelWorkareaList = item.LevelWorkareaList.OrderBy(x => x.LevelID).ThenBy(y => y.WorkareaID).ToList();
                        }

                        item.FunctionIDs = mapping.RoleFunctions == null ? null :
                            mapping.RoleFunctions.Split('|').Select(x => Convert.ToInt32(x)).ToList();
                    }
                }
            }

            return item;
        }

        #endregion

        #region Write/Update delete operations

        /// <summary>
        /// Returns the new ProgramID, or 0 for a null model, a title already used in this language,
        /// or a failed insert. The caller cannot tell these cases apart.
        /// </summary>
        public int InsertCourse(int languageId, AddEditCourseViewModel model)
        {
            if (model == null)
            {
                return 0;
            }

            using (var context = new RenmevikLPTEntities())
            {
                // if program title already exists then return 0 else proceed to insert
                var program = context.ProgramsTranslations
                .Where(item => item.LanguageID == languageId && item.ProgramTitle.ToLower() == model.ProgramTitle.ToLower())
                .FirstOrDefault();

                if (program != null)
                {
                    return 0;
                }

                int output = 0;

                // The new ID comes back through this output parameter, not through the result set.
                var cmProgramID = new SqlParameter() 
                { 
                    ParameterName = "@ProgramID_out", 
                    Direction = ParameterDirection.Output, 
                    SqlDbType = SqlDbType.Int 
                };

                try
                {
                    var results = context.Database.SqlQuery<int>("EXEC InsertProgram " +
                        "@ProgramID_out OUT, @ProgramTitle_in, @ProgramAdditionalDetails_in, @ProgramLink_in, " +
                        "@IsProgramArchived_in, @LanguageID_in, @DisplayForManaged_in, @DisplayForFranchised_in, " +
                        "@ManagedProgramTiming_in, @ManagedTimingUnitID_in, @FranchisedProgramTiming_in, @FranchisedTimingUnitID_in",
                        cmProgramID,
                        new SqlParameter("@ProgramTitle_in", model.ProgramTitle),
                        new SqlParameter("@ProgramAdditionalDetails_in", model.ProgramAdditionalDetails ?? SqlString.Null),
                        new SqlParameter("@ProgramLink_in", model.ProgramLink ?? SqlString.Null),
                        new SqlParameter("@IsProgramArchived_in", model.Archived),
                        new SqlParameter("@LanguageID_in", languageId),
                        new SqlParameter("@DisplayForManaged_in", (model.MFTypeID == (int)Resources.OwnershipType.Managed || model.MFTypeID == (int)Resources.OwnershipType.Both ? 1 : 0)),
                        new SqlParameter("@DisplayForFranchised_in", (model.MFTypeID == (int)Resources.OwnershipType.Franchised || model.MFTypeID == (int)Resources.OwnershipType.Both ? 1 : 0)),
                        new SqlParameter("@ManagedProgramTiming_in", model.ManagedProgramTiming ?? SqlInt32.Null),
                        new SqlParameter("@ManagedTimingUnitID_in", model.ManagedTimingUnitID ?? SqlInt32.Null),
                        new SqlParameter("@FranchisedProgramTiming_in", model.FranchisedProgramTiming ?? SqlInt32.Null),
                        new SqlParameter("@FranchisedTimingUnitID_in", model.FranchisedTimingUnitID ?? SqlInt32.Null)
                    );

                    // Enumerating runs the deferred EXEC and closes its reader; the output
                    // parameter only gets its value after that, so this line must run before the
                    // value is read.
                    results.FirstOrDefault();

                    // If the procedure leaves the output as DBNull, Convert.ToInt32 throws
                    // InvalidCastException. The catch below logs it and 0 is returned.
                    output = Convert.ToInt32(cmProgramID.Value);
                }
                catch (Exception ex)
                {
                    // Only the message is logged, and the exception does not reach the caller.
                    DiagLog.Write("CoursesAdminModels.InsertCourse: " + ex.Message);
                }

                return output;
            }
        }

        /// <summary>
        /// Returns the first integer UpdateProgram returns. It returns 0 for a null model, a
        /// program with no translation in this language, no result rows, or an exception.
        /// </summary>
        public int UpdateCourse(int languageId, AddEditCourseViewModel model)
        {
            if (model == null)
            {
                return 0;
            }

            using (var context = new RenmevikLPTEntities())
            {
                // if program doesn't exist then return 0 else proceed to update
                var program = context.ProgramsTranslations
                .Where(item => item.LanguageID == languageId && item.ProgramID == model.ProgramID)
                .FirstOrDefault();

                if (program == null)
                {
                    return 0;
                }

                int output = 0;

                try
                {
                    var results = context.Database.SqlQuery<int>("EXEC UpdateProgram " +
                        "@ProgramID_in, @ProgramTitle_in, @ProgramAdditionalDetails_in, @ProgramLink_in, " +
                        "@IsProgramArchived_in, @LanguageID_in, @DisplayForManaged_in, @DisplayForFranchised_in, " +
                        "@ManagedProgramTiming_in, @ManagedTimingUnitID_in, @FranchisedProgramTiming_in, @FranchisedTimingUnitID_in",
                        new SqlParameter("@ProgramID_in", model.ProgramID),
                        new SqlParameter("@ProgramTitle_in", model.ProgramTitle),
                        new SqlParameter("@ProgramAdditionalDetails_in", model.ProgramAdditionalDetails ?? SqlString.Null),
                        new SqlParameter("@ProgramLink_in", model.ProgramLink ?? SqlString.Null),
                        new SqlParameter("@IsProgramArchived_in", model.Archived),
                        new SqlParameter("@LanguageID_in", languageId),
                        new SqlParameter("@DisplayForManaged_in", (model.MFTypeID == (int)Resources.OwnershipType.Managed || model.MFTypeID == (int)Resources.OwnershipType.Both ? 1 : 0)),
                        new SqlParameter("@DisplayForFranchised_in", (model.MFTypeID == (int)Resources.OwnershipType.Franchised || model.MFTypeID == (int)Resources.OwnershipType.Both ? 1 : 0)),
                        new SqlParameter("@ManagedProgramTiming_in", model.ManagedProgramTiming ?? SqlInt32.Null),
                        new SqlParameter("@ManagedTimingUnitID_in", model.ManagedTimingUnitID ?? SqlInt32.Null),
                        new SqlParameter("@FranchisedProgramTiming_in", model.FranchisedProgramTiming ?? SqlInt32.Null),
                        new SqlParameter("@FranchisedTimingUnitID_in", model.FranchisedTimingUnitID ?? SqlInt32.Null)
                    );

                    // FirstOrDefault runs the procedure and gives 0 when it returns no rows.
                    output = results.FirstOrDefault();
                }
                catch (Exception ex)
                {
                    DiagLog.Write("CoursesAdminModels.UpdateCourse: " + ex.Message);
                }

                return output;
            }
        }

        /// <summary>
        /// Sets only the archived flag, through the entity instead of a procedure. Unlike the other
        /// writes, it does not check model for null and does not catch database exceptions, so
        /// those reach the caller.
        /// </summary>
        public int ArchiveCourse(int languageId, AddEditCourseViewModel model)
        {
            using (var context = new RenmevikLPTEntities())
            {
                var program = context.Programs
                    .Where(item => item.ProgramID == model.ProgramID)
                    .FirstOrDefault();

                if (program == null)
                {
                    return 0;
                }

                program.IsProgramArchived = model.Archived;

                // Marking the whole entity Modified makes EF write an UPDATE even when the flag is
                // unchanged, so a found program normally gives a count of 1.
                context.Entry(program).State = EntityState.Modified;
                return context.SaveChanges();
            }
        }

        /// <summary>
        /// Deletes through DeleteProgram after checking that the base program row exists. Returns
        /// the procedure's first integer, or 0 when the program is missing, there are no rows, or
        /// an exception occurs.
        /// </summary>
        public int DeleteCourse(int languageId, int programId)
        {
            using (var context = new RenmevikLPTEntities())
            {
                var program = context.Programs
                .Where(item => item.ProgramID == programId)
                .FirstOrDefault();

                if (program == null)
                {
                    return 0;
                }

                int output = 0;

                try
                {
                    output = context.Database.SqlQuery<int>("EXEC DeleteProgram @ProgramID_in",
                        new SqlParameter("@ProgramID_in", programId)).FirstOrDefault();
                }
                catch (Exception ex)
                {
                    DiagLog.Write("CoursesAdminModels.DeleteCourse: " + ex.Message);
                }

                return output;

            }
        }

        /// <summary>
        /// Replaces a program's continent, brand, level, work area, management role and function
        /// mappings in one UpdateProgramMapping call. Returns 1 when the procedure reports success
        /// and 0 otherwise. None of the lists may be null, because each is walked with ForEach.
        /// </summary>
        public int UpdateCourseMappings(int languageId, int programId, List<int> continentList, List<int> brandList, 
            List<int> levelList, List<LevelWorkareaViewModel> workareaList, List<int> managementRoleList, List<int> functionList)
        {
            using (var context = new RenmevikLPTEntities())
            {
                // if program doesn't already exist then return 0 
                var program = context.ProgramsTranslations
                .Where(item => item.LanguageID == languageId && item.ProgramID == programId)
                .FirstOrDefault();

                if (program == null)
                {
                    return 0;
                }

                int output = 0;

                // Continent list to datatable
                var continentTable = new DataTable();
                continentTable.Columns.Add("ID");
                // Empty lists are sent as empty tables, not null, so the procedure always gets
                // every table parameter.
                continentList.ForEach(id => continentTable.Rows.Add(id));

                var continentIDs = new SqlParameter("@ContinentIDs_in", SqlDbType.Structured)
                {
                    TypeName = "dbo.IntList",
                    Value = continentTable
                };

                // Brand list to datatable
                var brandTable = new DataTable();
                brandTable.Columns.Add("ID");
                brandList.ForEach(id => brandTable.Rows.Add(id));

                var brandIDs = new SqlParameter("@BrandIDs_in", SqlDbType.Structured)
                {
                    TypeName = "dbo.IntList",
                    Value = brandTable
                };

                // Level list to datatable
                var levelTable = new DataTable();
                levelTable.Columns.Add("ID");
                levelList.ForEach(id => levelTable.Rows.Add(id));

                var levelIDs = new SqlParameter("@EmployeeLevelIDs_in", SqlDbType.Structured)
                {
                    TypeName = "dbo.IntList",
                    Value = levelTable
                };

                // Workarea list to datatable
                var workareaTable = new DataTable();
                // The column order matters because the table-valued type is filled by position:
                // work area ID first, then level ID, the reverse of how GetCourseMapping reads the
                // pairs.
                workareaTable.Columns.Add("WorkAreaID");
                workareaTable.Columns.Add("EmployeeLevelID");
                workareaList.ForEach(id => workareaTable.Rows.Add(id.WorkareaID, id.LevelID));

                var workareaIDs = new SqlParameter("@WorkAreaIDs_in", SqlDbType.Structured)
                {
                    TypeName = "dbo.IntList2",
                    Value = workareaTable
                };

                // ManagementRole list to datatable
                var mgtRoleTable = new DataTable();
                mgtRoleTable.Columns.Add("ID");
                managementRoleList.ForEach(id => mgtRoleTable.Rows.Add(id));

                var mgtRoleIDs = new SqlParameter("@ManagementRoleIDs_in", SqlDbType.Structured)
                {
                    TypeName = "dbo.IntList",
                    Value = mgtRoleTable
                };

                // RoleFunction list to datatable
                var functionTable = new DataTable();
                functionTable.Columns.Add("ID");
                functionList.ForEach(id => functionTable.Rows.Add(id));

                var functionIDs = new SqlParameter("@RoleFunctionIDs_in", SqlDbType.Structured)
                {
                    TypeName = "dbo.IntList",
                    Value = functionTable
                };

                // The procedure reports its result through this bit output parameter, not through
                // the result set.
                var success = new SqlParameter()
                {
                    ParameterName = "@Success_out",
                    Direction = ParameterDirection.Output,
                    SqlDbType = SqlDbType.Bit
                };

                try
                {
                    var results = context.Database.SqlQuery<int>("EXEC UpdateProgramMapping @Success_out OUT, @ProgramID_in, " +
                        "@ContinentIDs_in, @BrandIDs_in, @EmployeeLevelIDs_in, @WorkAreaIDs_in, @ManagementRoleIDs_in, @RoleFunctionIDs_in",
                        success,
                        new SqlParameter("@ProgramID_in", programId),
                        continentIDs,
                        brandIDs,
                        levelIDs,
                        workareaIDs,
                        mgtRoleIDs,
                        functionIDs
                    );

                    // Running the query closes its reader, which is needed before the output bit
                    // can be read.
                    results.FirstOrDefault();

                    // A true bit converts to 1 and false to 0. A DBNull output throws
                    // InvalidCastException, which the catch turns into 0.
                    output = Convert.ToInt32(success.Value);
                }
                catch (Exception ex)
                {
                    DiagLog.Write("CoursesAdminModels.UpdateCourseMappings: " + ex.Message);
                    output = 0;
                }

                return output;
            }
        }

        #endregion
    }
}
