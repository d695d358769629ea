/*
 * Holds fixed shared values as nested types: session key names, work area labels, action verb
 * pairs and numbered enums for job areas, languages, ownership, page sections and timing units.
 */
using System;

namespace LorvaVex.SharedLibrary
{
    public sealed class Resources
    {
        public Resources()
        {
        }

        /// <summary>
        /// Session entry names; readers and writers must use the same constant, as a different
        /// literal would address a separate entry.
        /// </summary>
        public class SessionKeys
        {
            public const string UserId = "UserId";
            public const string IsAdmin = "IsAdmin";
            public const string Error = "Error";
            public const string Timeout = "Timeout";
            public const string LoggedOut = "LoggedOut";
            public const string LanguageId = "LanguageId";
            public const string ManagedFranchised= "ManagedFranchised";
            public const string UserSelections = "UserSelections";
            public const string Maintenance = "Maintenance";
        }

        public class WorkareaType
        { 
            public const string WorkArea = "Work Area";
            public const string ManagementRole = "Management Role";
        }

        /// <summary>
        /// Each array holds two forms of one verb: index 0 is the ongoing form and index 1 the
        /// completed form, e.g. Added[1] is "added".
        /// </summary>
        public class ActionText
        {
            public ActionText() { }

            public static String[] Added = { "adding", "added" };
            public static String[] Updated = { "updating", "updated" };
            public static String[] Deleted = { "deleting", "deleted" };
            public static String[] Archived = { "archiving", "archived" };
            public static String[] Unarchived = { "unarchiving", "unarchived" };            
        }

        /// <summary>
        /// Values start at 1, so default(JobAreas), which is 0, matches no named member;
        /// OwnershipType instead makes Both its 0 default.
        /// </summary>
        public enum JobAreas { Continent=1, Brand=2, Level=3, Workarea=4, Function=5 };        
        public enum Languages { English=1 };
        public enum OwnershipType { Both=0, Managed=1, Franchised=2 };
        public enum PageSection { Instructions=1, Disclaimer=2, HelpPage=3 };
        /// <summary>
        /// Immediate, Continuous and Annually are not stored units: their values are the programme
        /// timing that stands for them (0 "Due Immediately", -1 "As Needed", 365 "12+ Months").
        /// </summary>
        public enum TimingUnits { Days=1, Weeks=2, Months=3, Years=4, Immediate=0, Continuous=-1, Annually=365 };
    }
}
