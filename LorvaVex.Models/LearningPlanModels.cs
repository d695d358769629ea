/*
 * Builds the data behind the learning-plan screens: the dropdown lookup lists, the parsed user
 * selections and the programme list returned by a stored procedure. GetUnfilteredDropdowns runs
 * four lookups in parallel and gathers their results into one view model. GetWorkareas and
 * GetFunctions take their filter ids from UserSelections when it is set, overriding their
 * arguments. SaveLearningPlanSelections turns posted "id|name" strings into typed selections.
 * GetBuildPlanCourses then reads those selections, separates a management work area from an
 * ordinary one and hands everything to GetProgramItems.
 */
using LorvaVex.DataLayer;
using LorvaVex.SharedLibrary;
using LorvaVex.ViewModels.LearningPlan;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;

namespace LorvaVex.Models
{
    /// <summary>
    /// Loads the lookup lists, turns the posted form into selections, and fetches the matching
    /// programmes. Each query uses a short-lived RenmevikLPTEntities context.
    /// </summary>
    public sealed class LearningPlanModels
    {
        /// <summary>
        /// When set, GetFunctions reads its Continent, Brand and Level, and GetWorkareas reads its
        /// Level, so those parts must be non-null; GetUnfilteredDropdowns copies the whole object
        /// into its result.
        /// </summary>
        public UserSelectionsViewModel UserSelections { get; set; }

        /// <summary>
        /// Despite the name, the lists are filtered, because the admin flag stays false: archived
        /// entries and level ids 4 and 5 are left out.
        /// </summary>
        public LearningPlanViewModel GetUnfilteredDropdowns(int languageId, int ownershipType)
        {
            LearningPlanViewModel model = new LearningPlanViewModel();
            if (UserSelections != null)
            {
                model.UserSelections = UserSelections;
            }
            // Each lookup runs on a thread-pool task and opens its own data context, so the four
            // database reads can overlap without sharing a context.
            var ownershipTask = Task.Run(() =>  GetOwnershipList(languageId, ownershipType));
            var continentTask = Task.Run(() =>  GetContinents(languageId));
            var brandTask = Task.Run(() =>  GetBrands());
            var levelTask = Task.Run(() =>  GetLevels(languageId));

            Task.WhenAll(ownershipTask, continentTask, brandTask, levelTask);

            // Reading Result blocks until that task has finished and rethrows any failure wrapped
            // in an AggregateException; the list it returns is copied into a new list before being
            // stored on the model.
            if (ownershipTask != null) { model.OwnershipList = new List<OwnershipViewModel>(ownershipTask.Result); }
            if (continentTask != null) { model.ContinentList = new List<ContinentViewModel>(continentTask.Result); }            
            if (brandTask != null) { model.BrandList = new List<BrandViewModel>(brandTask.Result); }            
            if (levelTask != null) { model.LevelList = new List<LevelViewModel>(levelTask.Result); }         

            return model;
        }


        /// <summary>
        /// Maps the location types for the language to ownership items sorted by id. Only the item
        /// whose id equals ownershipId gets OwnershipSelectedID set: with ownershipId 3 and ids 1,
        /// 2 and 3, the items get 0, 0 and 3, and an id that matches nothing leaves every item at
        /// 0.
        /// </summary>
        public List<OwnershipViewModel> GetOwnershipList(int languageId, int ownershipId)
        {
            using (RenmevikLPTEntities db = new RenmevikLPTEntities())
            {
                List<OwnershipViewModel> model = new List<OwnershipViewModel>();
                var ownership = db.GetLocationTypes(languageId);
                // If the lookup returns null, the empty list created above is returned, so callers
                // never receive null.
                if (ownership != null)
                {
                    model = ownership.Select(x => new OwnershipViewModel()
                    {
                        OwnershipID = x.LocationTypeID,
                        OwnershipType = x.LocationType,
                        OwnershipSelectedID = (ownershipId == x.LocationTypeID) ? ownershipId : 0
                    })
                    .OrderBy(y => y.OwnershipID)
                    .ToList();
                }
                return model;
            }
        }

        /// <summary>
        /// Non-admin callers see only unarchived continents; with admin true, every row is
        /// returned, including archived ones, together with their HasDependencies flag.
        /// </summary>
        public List<ContinentViewModel> GetContinents(int languageId, bool admin = false)
        {
            using (RenmevikLPTEntities db = new RenmevikLPTEntities())
            {
                List<ContinentViewModel> model = new List<ContinentViewModel>();
                var continents = db.GetContinents(languageId);
                if (continents != null)
                {
                    model = continents.Select(x => new ContinentViewModel()
                    {
                        Archived = x.IsContinentArchived,
                        ContinentID = x.ContinentID,
                        ContinentName = x.Continent,
                        HasDependencies = x.HasDependencies
                    })
                    .Where(y => (admin) ? (true) : (!y.Archived))
                    .ToList();
                }
                return model;
            }
        }

        /// <summary>
        /// The brand lookup takes no language id; the archive filter works the same way as in
        /// GetContinents.
        /// </summary>
        public List<BrandViewModel> GetBrands(bool admin = false)
        {
            using (RenmevikLPTEntities db = new RenmevikLPTEntities())
            {
                List<BrandViewModel> model = new List<BrandViewModel>();
                var brands = db.GetBrands();
                if (brands != null)
                {
                    model = brands.Select(x => new BrandViewModel()
                    {
                        Archived = x.IsBrandArchived,
                        BrandID = x.BrandID,
                        BrandName = x.Brand,
                        HasDependencies = x.HasDependencies
                    })
                    .Where(y => (admin) ? (true) : (!y.Archived))
                    .ToList();
                }
                return model;
            }
        }

        /// <summary>
        /// Non-admin callers lose archived levels and also any level whose id is 4 or 5, while
        /// admin callers get every row. For ids 3, 4, 5 and 6, a non-admin call keeps 3 and 6.
        /// </summary>
        public List<LevelViewModel> GetLevels(int languageId, bool admin = false)
        {
            using (RenmevikLPTEntities db = new RenmevikLPTEntities())
            {
                List<LevelViewModel> model = new List<LevelViewModel>();
                var levels = db.GetEmployeeLevels(languageId);
                if (levels != null)
                {
                    model = levels.Select(x => new LevelViewModel()
                    {
                        Archived = x.IsEmployeeLevelArchived,
                        LevelID = x.EmployeeLevelID,
                        LevelName = x.EmployeeLevel,
                        HasDependencies = x.HasDependencies
                    })
                    .Where(y => (admin) ? (true) : (!y.Archived))
                    .Where(z => (admin) ? (true) : (z.LevelID < 4 || z.LevelID > 5))
                    .ToList();
                }
                return model;
            }
        }

        /// <summary>
        /// When UserSelections is set, its Level id replaces the levelId argument, so the argument
        /// only matters when no selection is held. WorkareaType is carried through because
        /// GetBuildPlanCourses uses it to tell management roles from ordinary work areas.
        /// </summary>
        public List<WorkareaViewModel> GetWorkareas(int languageId, int levelId, bool admin = false)
        {
            if (UserSelections != null) { levelId = UserSelections.Level.LevelID; }
            using (RenmevikLPTEntities db = new RenmevikLPTEntities())
            {
                List<WorkareaViewModel> model = new List<WorkareaViewModel>();
                var workareas = db.GetWorkAreas(languageId, levelId);
                if (workareas != null)
                {
                    model = workareas.Select(x => new WorkareaViewModel()
                    {
                        Archived = x.IsWorkAreaArchived,
                        WorkareaID = x.ID,
                        WorkareaName = x.WorkArea,
                        WorkareaType = x.WorkAreaType,
                        HasDependencies = x.HasDependencies
                    })
                    .Where(y => (admin) ? (true) : (!y.Archived))
                    .ToList();
                }
                return model;
            }
        }

        public List<FunctionViewModel> GetFunctions(int languageId, int continentId, int brandId, int levelId, bool admin = false)
        {
            // A held selection overrides all three filter ids; languageId always comes from the
            // argument.
            if (UserSelections != null)
            {
                continentId = UserSelections.Continent.ContinentID;
                brandId = UserSelections.Brand.BrandID;
                levelId = UserSelections.Level.LevelID;
            }
            using (RenmevikLPTEntities db = new RenmevikLPTEntities())
            {
                List<FunctionViewModel> model = new List<FunctionViewModel>();
                var functions = db.GetRoleFunctions(continentId, brandId, levelId, languageId);
                if (functions != null)
                {
                    model = functions.Select(x => new FunctionViewModel()
                    {
                        Archived = x.IsRoleFunctionArchived,
                        FunctionID = x.RoleFunctionID,
                        FunctionName = x.RoleFunction,
                        HasDependencies = x.HasDependencies
                    })
                    .Where(y => (admin) ? (true) : (!y.Archived))
                    .ToList();
                }
                // This id-0 entry is appended even when the lookup returns nothing, so the list
                // always has at least one item. SaveLearningPlanSelections drops any posted
                // function whose last piece contains "None", which removes this entry again.
                model.Add(new FunctionViewModel()
                {
                    FunctionID = 0,
                    FunctionName = "(None of the above)"
                });
                return model;
            }
        }


        /// <summary>
        /// Each posted dropdown value arrives in its name field as "id|name". A part of the new
        /// model is set only when its value splits into more than one piece, so a value with no
        /// pipe leaves that part null. For example, a Continent value "3|Europe" yields ContinentID
        /// 3 and ContinentName "Europe". Convert.ToInt32 throws FormatException when the first
        /// piece is not a number.
        /// </summary>
        public UserSelectionsViewModel SaveLearningPlanSelections(int languageId, UserSelectionsViewModel formModel)
        {
            UserSelectionsViewModel model = new UserSelectionsViewModel();
            // ownershipId starts at 2, so the ownership id stays 2 when none was chosen, but
            // model.Ownership stays null in that case.
            int continentId = 0, brandId = 0, levelId = 0, workareaId = 0, ownershipId = (int)Resources.OwnershipType.Franchised;
            string continentName = "", brandName = "", levelName = "", workareaName = "", ownershipName = "";

            string[] dropdownArray = new string[] { };
            // Only Ownership is checked for null and empty; Continent, Brand, Level, Workarea and
            // FunctionList must be present on the form model, or the reads below throw.
            if (formModel.Ownership != null && formModel.Ownership.OwnershipType != "")
            {
                dropdownArray = formModel.Ownership.OwnershipType.Split('|');
                if (dropdownArray.Length > 1)
                {
                    ownershipId = Convert.ToInt32(dropdownArray[0]);
                    ownershipName = dropdownArray[1];
                    model.Ownership = new OwnershipViewModel()
                    {
                        OwnershipID = ownershipId,
                        OwnershipType = ownershipName
                    };
                }
            }

            model.FullName = formModel.FullName;

            dropdownArray = formModel.Continent.ContinentName.Split('|');
            if (dropdownArray.Length > 1)
            {
                continentId = Convert.ToInt32(dropdownArray[0]);
                continentName = dropdownArray[1];
                model.Continent = new ContinentViewModel()
                {
                    ContinentID = continentId,
                    ContinentName = continentName
                };
            }

            dropdownArray = formModel.Brand.BrandName.Split('|');
            if (dropdownArray.Length > 1)
            {
                brandId = Convert.ToInt32(dropdownArray[0]);
                brandName = dropdownArray[1];
                model.Brand = new BrandViewModel()
                {
                    BrandID = brandId,
                    BrandName = brandName
                };
            }

            dropdownArray = formModel.Level.LevelName.Split('|');
            if (dropdownArray.Length > 1)
            {
                levelId = Convert.ToInt32(dropdownArray[0]);
                levelName = dropdownArray[1];
                model.Level = new LevelViewModel()
                {
                    LevelID = levelId,
                    LevelName = levelName
                };
            }

            model.IsHGC = formModel.IsHGC;

            // Work area values carry a third piece, the type, as "id|name|type";
            // GetBuildPlanCourses later searches that type for "management".
            dropdownArray = formModel.Workarea.WorkareaName.Split('|');
            if (dropdownArray.Length > 1)
            {
                workareaId = Convert.ToInt32(dropdownArray[0]);
                workareaName = dropdownArray[1];
                string workareaType = dropdownArray[2];
                model.Workarea = new WorkareaViewModel()
                {
                    WorkareaID = workareaId,
                    WorkareaName = workareaName,
                    WorkareaType = workareaType
                };
            }

            // The chosen functions arrive as one comma-joined string in the first item's
            // FunctionName, e.g. "7|Sales,0|(None of the above)". A piece is kept only if it has
            // an id and a name and its last piece lacks "None", so that example yields just
            // function 7. An empty string splits to one empty piece, which is skipped, giving an
            // empty list.
            model.FunctionList = new List<FunctionViewModel>();
            foreach (string function in formModel.FunctionList[0].FunctionName.Split(','))
            {
                dropdownArray = function.Split('|');
                if (dropdownArray.Length > 1 && !dropdownArray[dropdownArray.Length - 1].Contains("None"))
                {                    
                    int functionId = Convert.ToInt32(dropdownArray[0]);
                    string functionName = dropdownArray[1];
                    model.FunctionList.Add(new FunctionViewModel()
                    {
                        FunctionID = functionId,
                        FunctionName = functionName
                    });
                }
            }
            return model;
        }

        /// <summary>
        /// Stores the programmes on the same model it was given and returns it, so the caller's
        /// object is changed in place, including the Ownership default filled in below.
        /// </summary>
        public UserSelectionsViewModel GetBuildPlanCourses(int languageId, UserSelectionsViewModel model)
        {            
            // Continent, Brand, Level and Workarea must all be set, normally by
            // SaveLearningPlanSelections, or these reads throw NullReferenceException. With no
            // ownership chosen the default ownership id 2 is stored and used.
            int continentId = model.Continent.ContinentID;
            int brandId = model.Brand.BrandID;
            int levelId = model.Level.LevelID;
            int? workareaId = model.Workarea.WorkareaID;
            int? managementRoleId = null;
            // If WorkareaType is, for example, "Regional Management", it lowercases to text
            // containing "management": the id is sent as managementRoleId and workareaId becomes
            // null. Any other type sends the id as workareaId and leaves managementRoleId null, so
            // exactly one of the two carries a value.
            if (model.Workarea.WorkareaType.ToLower().Contains("management"))
            {
                managementRoleId = workareaId;
                workareaId = null;
            }
            if (model.Ownership == null) model.Ownership = new OwnershipViewModel() { OwnershipID = (int)Resources.OwnershipType.Franchised };
            int locationType = model.Ownership.OwnershipID;

            model.ProgramList = GetProgramItems(languageId, continentId, brandId, levelId, workareaId, model.FunctionList, managementRoleId, locationType);
            return model;
        }


        /// <summary>
        /// Runs the GetPrograms stored procedure with the given filters and maps each returned row
        /// to a new ProgramViewModel with readable timing text.
        /// </summary>
        public List<ProgramViewModel> GetProgramItems(int languageId, int continentId, int brandId, int levelId, int? workareaId, List<FunctionViewModel> functionList, int? managementRoleId, int locationTypeId)
        {
            using (RenmevikLPTEntities db = new RenmevikLPTEntities())
            {
                List<ProgramViewModel> model = new List<ProgramViewModel>();
                // The function ids go as a table-valued parameter of type dbo.IntList: a
                // one-column table with one row per function, in list order. An empty function
                // list sends an empty table.
                DataTable roleFunctionIds = new DataTable();
                roleFunctionIds.Columns.Add("ID");

                functionList.ForEach(id =>
                {
                    roleFunctionIds.Rows.Add(id.FunctionID);
                });

                SqlParameter functionIdList = new SqlParameter("@RoleFunctionIDs_in", SqlDbType.Structured);
                functionIdList.TypeName = "dbo.IntList";
                functionIdList.Value = roleFunctionIds;

                // SqlQuery is deferred: the procedure runs only when results is enumerated below,
                // which is why the loop must stay inside the using block while the context is
                // open. Null work area and management role ids are sent as SqlInt32.Null, so the
                // procedure receives a database NULL.
                var results = db.Database.SqlQuery<ProgramViewModel>("EXEC GetPrograms @LanguageID_in, @ContinentID_in, "
                    + "@BrandID_in, @EmployeeLevelID_in, @WorkAreaID_in, @ManagementRoleID_in, @RoleFunctionIDs_in, @LocationTypeID_in"
                    , new SqlParameter("@LanguageID_in", languageId)
                    , new SqlParameter("@ContinentID_in", continentId)
                    , new SqlParameter("@BrandID_in", brandId)
                    , new SqlParameter("@EmployeeLevelID_in", levelId)
                    , new SqlParameter("@WorkAreaID_in", workareaId ?? System.Data.SqlTypes.SqlInt32.Null)
                    , new SqlParameter("@ManagementRoleID_in", managementRoleId ?? System.Data.SqlTypes.SqlInt32.Null)
                    , functionIdList
                    , new SqlParameter("@LocationTypeID_in", locationTypeId));
                if (results != null)
                {
                    foreach (var x in results)
                    {
                        ProgramViewModel program = new ProgramViewModel();
                        program.ProgramID = x.ProgramID;
                        program.ProgramTitle = x.ProgramTitle;
                        program.ProgramAdditionalDetails = x.ProgramAdditionalDetails;
                        program.ProgramLink = x.ProgramLink;
                        program.ProgramTiming = x.ProgramTiming;

                        // ProgramTiming is first compared with the Continuous, Immediate and
                        // Annually values, giving "As Needed", "Due Immediately" or "Within first
                        // 12+ Months". Any other value is treated as a count read with
                        // TimingUnitID: ProgramTiming 2 with the Weeks unit gives "Within first 2
                        // weeks", as long as 2 is none of those three values.
                        if (x.ProgramTiming == (int)Resources.TimingUnits.Continuous) { program.TimingDescription = "As Needed"; }
                        else if (x.ProgramTiming == (int)Resources.TimingUnits.Immediate) { program.TimingDescription = "Due Immediately"; }
                        else
                        {
                            program.TimingDescription = "Within first ";
                            if (x.ProgramTiming == (int)Resources.TimingUnits.Annually) { program.TimingDescription += "12+ Months"; }
                            else
                            {
                                // A TimingUnitID other than Days, Weeks, Months or Years matches
                                // no case, so the text stays "Within first " with nothing after
                                // it.
                                switch (x.TimingUnitID)
                                {
                                    case (int)Resources.TimingUnits.Days: program.TimingDescription += x.ProgramTiming + " days"; break;
                                    case (int)Resources.TimingUnits.Weeks: program.TimingDescription += x.ProgramTiming + " weeks"; break;
                                    case (int)Resources.TimingUnits.Months: program.TimingDescription += x.ProgramTiming + " months"; break;
                                    case (int)Resources.TimingUnits.Years: program.TimingDescription += x.ProgramTiming + " years"; break;
                                }
                            }
                        }


                        model.Add(program);
                    }
                }
                return model;
            }
        }
    }
}
