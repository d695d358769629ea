/*
 * Entity Framework 6 context for the RenmevikLPT database, giving table access through DbSet
 * properties and stored-procedure calls through typed wrapper methods. Each wrapper turns its
 * nullable arguments into ObjectParameter objects, sending a database NULL when an argument has no
 * value. It then runs the matching function import through the underlying ObjectContext and
 * returns rows mapped onto the *_Result classes, which are separate shapes from the table
 * entities. The context is IDisposable and holds a connection and tracked changes, so its lifetime
 * bounds every query and result made through it.
 */
namespace LorvaVex.DataLayer
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Core.Objects;
    
    public partial class RenmevikLPTEntities : DbContext
    {
        /// <summary>
        /// The name= form looks up the RenmevikLPTEntities connection string in the application
        /// config; if no entry exists, construction fails instead of treating the text as a
        /// database name.
        /// </summary>
        public RenmevikLPTEntities()
            : base("name=RenmevikLPTEntities")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing stops the model from being built from these classes by convention, so the
            // connection string must carry the model metadata; a plain database connection string
            // reaches this method and fails.
            throw new UnintentionalCodeFirstException();
        }
    
        /// <summary>
        /// Each DbSet maps one table for LINQ queries, adds and removes; changes reach the database
        /// only when SaveChanges is called.
        /// </summary>
        public virtual DbSet<Brand> Brands { get; set; }
        public virtual DbSet<ContinentsTranslation> ContinentsTranslations { get; set; }
        public virtual DbSet<EmployeeLevelsTranslation> EmployeeLevelsTranslations { get; set; }
        public virtual DbSet<LocationTypesTranslation> LocationTypesTranslations { get; set; }
        public virtual DbSet<ManagementRolesTranslation> ManagementRolesTranslations { get; set; }
        public virtual DbSet<PageContentsTranslation> PageContentsTranslations { get; set; }
        public virtual DbSet<User> Users { get; set; }
        public virtual DbSet<WorkAreasTranslation> WorkAreasTranslations { get; set; }
        public virtual DbSet<Continent> Continents { get; set; }
        public virtual DbSet<EmployeeLevel> EmployeeLevels { get; set; }
        public virtual DbSet<LocationType> LocationTypes { get; set; }
        public virtual DbSet<WorkArea> WorkAreas { get; set; }
        public virtual DbSet<ManagementRole> ManagementRoles { get; set; }
        public virtual DbSet<RoleFunction> RoleFunctions { get; set; }
        public virtual DbSet<RoleFunctionsTranslation> RoleFunctionsTranslations { get; set; }
        public virtual DbSet<TimingUnitsTranslation> TimingUnitsTranslations { get; set; }
        public virtual DbSet<Program> Programs { get; set; }
        public virtual DbSet<ProgramsTranslation> ProgramsTranslations { get; set; }
    
        public virtual ObjectResult<GetBrands_Result> GetBrands()
        {
            // The ObjectResult streams rows and can be enumerated only once, so call ToList before
            // reusing it or disposing the context.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<GetBrands_Result>("GetBrands");
        }
    
        public virtual ObjectResult<GetContinents_Result> GetContinents(Nullable<int> languageID_in)
        {
            // A null argument still creates a parameter, typed as int with no value, so the
            // procedure always receives LanguageID_in; GetContinents(null) sends NULL and
            // GetContinents(3) sends 3.
            var languageID_inParameter = languageID_in.HasValue ?
                new ObjectParameter("LanguageID_in", languageID_in) :
                new ObjectParameter("LanguageID_in", typeof(int));
    
            // The name must match a function import in the model, or the call fails when it runs.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<GetContinents_Result>("GetContinents", languageID_inParameter);
        }
    
        /// <summary>
        /// Same null-to-NULL mapping as GetContinents.
        /// </summary>
        public virtual ObjectResult<GetEmployeeLevels_Result> GetEmployeeLevels(Nullable<int> languageID_in)
        {
            var languageID_inParameter = languageID_in.HasValue ?
                new ObjectParameter("LanguageID_in", languageID_in) :
                new ObjectParameter("LanguageID_in", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<GetEmployeeLevels_Result>("GetEmployeeLevels", languageID_inParameter);
        }
    
        /// <summary>
        /// Takes no arguments, so the language list does not depend on a language choice.
        /// </summary>
        public virtual ObjectResult<GetLanguages_Result> GetLanguages()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<GetLanguages_Result>("GetLanguages");
        }
    
        public virtual ObjectResult<GetPageContents_Result> GetPageContents(Nullable<int> languageID_in)
        {
            var languageID_inParameter = languageID_in.HasValue ?
                new ObjectParameter("LanguageID_in", languageID_in) :
                new ObjectParameter("LanguageID_in", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<GetPageContents_Result>("GetPageContents", languageID_inParameter);
        }
    
        /// <summary>
        /// Each filter is mapped on its own, so any mix of supplied and null IDs passes through;
        /// (1, null, 4, 2) sends ContinentID_in 1, BrandID_in NULL, EmployeeLevelID_in 4 and
        /// LanguageID_in 2, and what a NULL filter means is left to the procedure.
        /// </summary>
        public virtual ObjectResult<GetRoleFunctions_Result> GetRoleFunctions(Nullable<int> continentID_in, Nullable<int> brandID_in, Nullable<int> employeeLevelID_in, Nullable<int> languageID_in)
        {
            var continentID_inParameter = continentID_in.HasValue ?
                new ObjectParameter("ContinentID_in", continentID_in) :
                new ObjectParameter("ContinentID_in", typeof(int));
    
            var brandID_inParameter = brandID_in.HasValue ?
                new ObjectParameter("BrandID_in", brandID_in) :
                new ObjectParameter("BrandID_in", typeof(int));
    
            var employeeLevelID_inParameter = employeeLevelID_in.HasValue ?
                new ObjectParameter("EmployeeLevelID_in", employeeLevelID_in) :
                new ObjectParameter("EmployeeLevelID_in", typeof(int));
    
            var languageID_inParameter = languageID_in.HasValue ?
                new ObjectParameter("LanguageID_in", languageID_in) :
                new ObjectParameter("LanguageID_in", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<GetRoleFunctions_Result>("GetRoleFunctions", continentID_inParameter, brandID_inParameter, employeeLevelID_inParameter, languageID_inParameter);
        }
    
        /// <summary>
        /// Language comes first here and employee level second, the reverse of their order in
        /// GetRoleFunctions, so positional calls must follow this signature.
        /// </summary>
        public virtual ObjectResult<GetWorkAreas_Result> GetWorkAreas(Nullable<int> languageID_in, Nullable<int> employeeLevelID_in)
        {
            var languageID_inParameter = languageID_in.HasValue ?
                new ObjectParameter("LanguageID_in", languageID_in) :
                new ObjectParameter("LanguageID_in", typeof(int));
    
            var employeeLevelID_inParameter = employeeLevelID_in.HasValue ?
                new ObjectParameter("EmployeeLevelID_in", employeeLevelID_in) :
                new ObjectParameter("EmployeeLevelID_in", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<GetWorkAreas_Result>("GetWorkAreas", languageID_inParameter, employeeLevelID_inParameter);
        }
    
        public virtual ObjectResult<GetLocationTypes_Result> GetLocationTypes(Nullable<int> languageID_in)
        {
            var languageID_inParameter = languageID_in.HasValue ?
                new ObjectParameter("LanguageID_in", languageID_in) :
                new ObjectParameter("LanguageID_in", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<GetLocationTypes_Result>("GetLocationTypes", languageID_inParameter);
        }
    
        /// <summary>
        /// Takes only a language, unlike GetRoleFunctions, and returns the same four columns as a
        /// different result class, so the two row types are not interchangeable.
        /// </summary>
        public virtual ObjectResult<GetAllRoleFunctions_Result> GetAllRoleFunctions(Nullable<int> languageID_in)
        {
            var languageID_inParameter = languageID_in.HasValue ?
                new ObjectParameter("LanguageID_in", languageID_in) :
                new ObjectParameter("LanguageID_in", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<GetAllRoleFunctions_Result>("GetAllRoleFunctions", languageID_inParameter);
        }
    
        /// <summary>
        /// Missing date bounds are typed as DateTime with no value, so an open start or end reaches
        /// the procedure as a NULL datetime; whether the range is inclusive is decided by the
        /// procedure.
        /// </summary>
        public virtual ObjectResult<GetUserLogonCounts_Result> GetUserLogonCounts(Nullable<int> locationTypeID_in, Nullable<System.DateTime> userLogStartDate_in, Nullable<System.DateTime> userLogEndDate_in)
        {
            var locationTypeID_inParameter = locationTypeID_in.HasValue ?
                new ObjectParameter("LocationTypeID_in", locationTypeID_in) :
                new ObjectParameter("LocationTypeID_in", typeof(int));
    
            var userLogStartDate_inParameter = userLogStartDate_in.HasValue ?
                new ObjectParameter("UserLogStartDate_in", userLogStartDate_in) :
                new ObjectParameter("UserLogStartDate_in", typeof(System.DateTime));
    
            var userLogEndDate_inParameter = userLogEndDate_in.HasValue ?
                new ObjectParameter("UserLogEndDate_in", userLogEndDate_in) :
                new ObjectParameter("UserLogEndDate_in", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<GetUserLogonCounts_Result>("GetUserLogonCounts", locationTypeID_inParameter, userLogStartDate_inParameter, userLogEndDate_inParameter);
        }
    
        /// <summary>
        /// Combines the language, location type and date filters with a category string; rows give
        /// a Name with its TotalLogins.
        /// </summary>
        public virtual ObjectResult<GetCategoryUsageCounts_Result> GetCategoryUsageCounts(Nullable<int> languageID_in, Nullable<int> locationTypeID_in, string category_in, Nullable<System.DateTime> userLogStartDate_in, Nullable<System.DateTime> userLogEndDate_in)
        {
            var languageID_inParameter = languageID_in.HasValue ?
                new ObjectParameter("LanguageID_in", languageID_in) :
                new ObjectParameter("LanguageID_in", typeof(int));
    
            var locationTypeID_inParameter = locationTypeID_in.HasValue ?
                new ObjectParameter("LocationTypeID_in", locationTypeID_in) :
                new ObjectParameter("LocationTypeID_in", typeof(int));
    
            // Strings are reference types, so absence is tested with a null check instead of
            // HasValue; an empty string is not null and is sent as a value.
            var category_inParameter = category_in != null ?
                new ObjectParameter("Category_in", category_in) :
                new ObjectParameter("Category_in", typeof(string));
    
            var userLogStartDate_inParameter = userLogStartDate_in.HasValue ?
                new ObjectParameter("UserLogStartDate_in", userLogStartDate_in) :
                new ObjectParameter("UserLogStartDate_in", typeof(System.DateTime));
    
            var userLogEndDate_inParameter = userLogEndDate_in.HasValue ?
                new ObjectParameter("UserLogEndDate_in", userLogEndDate_in) :
                new ObjectParameter("UserLogEndDate_in", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<GetCategoryUsageCounts_Result>("GetCategoryUsageCounts", languageID_inParameter, locationTypeID_inParameter, category_inParameter, userLogStartDate_inParameter, userLogEndDate_inParameter);
        }
    }
}
