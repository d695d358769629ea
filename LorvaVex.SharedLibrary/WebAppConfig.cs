/*
 * Exposes named settings from the application configuration as static read-only properties,
 * reading the configuration afresh on each access with no caching. Only UseDiagnosticLogging and
 * the connection string have fallbacks for a missing entry; the rest call ToString on the lookup
 * result directly.
 */
using System;
using System.Configuration;

namespace LorvaVex.SharedLibrary
{
    public sealed class WebAppConfig
    { 
        public static bool UseDiagnosticLogging
        {
            // A missing key yields false; a present value goes through Convert.ToBoolean, so
            // "true" or "False" parse in any letter case while any other text throws
            // FormatException.
            get { if (ConfigurationManager.AppSettings["UseDiagnosticLogging"] != null)
                      return Convert.ToBoolean(ConfigurationManager.AppSettings["UseDiagnosticLogging"].ToString());
                  else
                      return false; 
            }
        }
        
        public static string RenmevikLPTEntitiesAdmin
        {
            // Returns the named connection string's text, or an empty string when no entry has
            // that name.
            get { if (ConfigurationManager.ConnectionStrings["RenmevikLPTEntitiesAdmin"] != null)
                      return ConfigurationManager.ConnectionStrings["RenmevikLPTEntitiesAdmin"].ToString();
                  else
                      return "";
            }
        }

        public static string SiteLocale
        {
            // With no fallback, a missing SiteLocale key makes ToString run on null and throw
            // NullReferenceException; the same holds for every getter below.
            get { return ConfigurationManager.AppSettings["SiteLocale"].ToString(); }
        }

        public static string DebugUser
        {
            get { return ConfigurationManager.AppSettings["DebugUser"].ToString(); }
        }

        /// <summary>
        /// The service account the SSO web service is called with; each site's Web.config holds its own.
        /// </summary>
        public static string SSOServiceUser
        {
            get { return ConfigurationManager.AppSettings["SSOServiceUser"].ToString(); }
        }

        public static string SSOServicePassword
        {
            get { return ConfigurationManager.AppSettings["SSOServicePassword"].ToString(); }
        }

        public static string EmailHost
        {
            get { return ConfigurationManager.AppSettings["EmailHost"].ToString(); }
        }

        public static string EmailHostUser
        {
            get { return ConfigurationManager.AppSettings["EmailHostUser"].ToString(); }
        }

        public static string EmailHostPassword
        {
            get { return ConfigurationManager.AppSettings["EmailHostPassword"].ToString(); }
        }

        public static string EmailHostPort
        {
            // The port and EmailUseSSL come back as raw strings, so callers must convert them to a
            // number and a boolean themselves.
            get { return ConfigurationManager.AppSettings["EmailHostPort"].ToString(); }
        }

        public static string EmailUseSSL
        {
            get { return ConfigurationManager.AppSettings["EmailUseSSL"].ToString(); }
        }

        public static string EmailFrom
        {
            get { return ConfigurationManager.AppSettings["EmailFrom"].ToString(); }
        }

        public static string Maintenance 
        { 
            get { return ConfigurationManager.AppSettings["Maintenance"].ToString(); } 
        }
        
        public static string MaintenanceDateTime
        {
            get { return ConfigurationManager.AppSettings["MaintenanceDateTime"].ToString(); }
        }
    }
}
