using System;
using System.IO;
using System.Web.Mvc;


namespace LorvaVex.SharedLibrary
{
    /// <summary>
    /// Write records to a diagnostic log.
    /// </summary>
    public sealed class DiagLog
    {
        /***** Global Members *****/

        public static bool UseDiagnosticLogging
        {
            get { return _useDiagnosticLogging; }
            set { _useDiagnosticLogging = value; }
        }

        /***************************************************************************
        Write a record to the diagnostic log. 
 
        NOTE: If no diagnostic log file exists, a new one is created. 
        ***************************************************************************/
        public static void Write(string logRecord)
        {
            // Logging is off until the application sets this flag, so nothing is written before
            // startup configuration runs.
            if (!_useDiagnosticLogging)
            {
                return; 
            }

            // Serialises writers so concurrent requests do not interleave or collide on the same
            // file.
            lock (Write_LockObject)
            {
                try
                {
                    // Each entry starts with a sortable local timestamp, e.g. "***
                    // 20150409-154104.434".
                    string logEntryDateTime = "*** " + DateTime.Now.ToString("yyyyMMdd-HHmmss.fff");         //*** 20150409-154104.434
                    // Fixed to false, so entries are always appended and the prepend branch below
                    // is never taken.
                    bool logFileTop = false;                                                                 //During test may be best to have most recent entries appear at top of the log.

                    // A blank path means logging is disabled even when the flag is on.
                    if (string.IsNullOrEmpty(LogFilePath))
                    {
                        return;
                    }

                    if (logFileTop)
                    {
                        string logFileName = LogFilePath + "/" + LogFileName;
                        string logContents = string.Empty;

                        if (File.Exists(logFileName))
                        {
                            // Prepending rewrites the whole file, so the cost grows with the log
                            // size.
                            logContents = File.ReadAllText(logFileName);                            
                        }

                        File.WriteAllText(LogFilePath + "/" + LogFileName, logEntryDateTime + " " + logRecord + Environment.NewLine + Environment.NewLine + logContents.Trim());
                    }
                    else
                    {
                        // Each entry is followed by a blank line; the file is created if it does
                        // not exist.
                        File.AppendAllText(LogFilePath + "/" + LogFileName, logEntryDateTime + " " + logRecord + Environment.NewLine + Environment.NewLine);
                    }

                }
                catch
                {

                }
            }

        }


        /***************************************************************************
        Return the contents of the diagnostic log. 
        ***************************************************************************/
        public static string GetLog()
        {
            // Uses the same lock as Write, so a read never overlaps a write in progress.
            lock (Write_LockObject)
            {
                if (File.Exists(LogFilePath + "/" + LogFileName))
                {
                    return File.ReadAllText(LogFilePath + "/" + LogFileName);
                }
                else
                {
                    // Returns a message rather than throwing, so callers always get displayable
                    // text.
                    return "No log file exists at '" + LogFilePath + "/" + LogFileName + "'.";
                }
            }
        }


        /***** Shared Members *****/

        private static string LogFileName = "DiagLog.txt";
        public static string LogFilePath = String.Empty;                 // This should be set by the application at startup. Blank = no logging.
        private static bool _useDiagnosticLogging = false;                //MUST be set explicitly
        
        private static object Write_LockObject = new object();
        public static object GetLog_LockObject = new object();
        

        /***** Non-Shared Members *****/

        public DiagLog()
        {
        }
    }
}
