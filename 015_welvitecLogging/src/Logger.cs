/*
 * Writes log entries both to a Windows event log and to a text file whose folder is chosen by
 * weekday. The static constructor sets a default path template and event source, and SetLogParams
 * can later replace the path and read the level and source names from app settings. Each write
 * goes first to the event log if one was opened. SetLogFile then resolves the weekday path from
 * the template, creating the file or recreating it once it is a week old. Appends run under a lock
 * on the Logger type, and if the file is held elsewhere a new thread retries once per second until
 * the line is written.
 */
using System;
using System.Threading;
using System.IO;
using System.Diagnostics;
using System.Configuration;
using System.Collections.Generic;
using Microsoft.Win32;

/// <summary>
/// These are compile-time constants, so any code that reads them gets the values fixed into it when
/// that code is built.
/// </summary>
public static class GlobalVersion
{
    public const string DesktopVersion = "1.3.0";
    public const string Date = "November 15, 2010";
    public const string BuildVersion = "189";
    public const string ProductVersion = "1.3.0.189";
    public const string Copyright = "© welvitec, Inc. 2007-2010  All rights reserved.";
    public const string Company = "welvitec";
}
namespace welvitec.Logging
{
    /// <summary>
    /// This class implements common static methods for logging information about of problems and errors.
    /// </summary>
    public static class Logger
    {

        /// <summary>
        /// Enum defines the levels what will be available for log in LOG Files
        /// </summary>
        public enum InfoImportance
        {
            /// <summary>
            /// These numbers match LoggingLevel on purpose, because WriteText casts an importance
            /// to a level and compares the two.
            /// </summary>
            Error = 1,
            Medium = 2,
            Debug = 3,
        };
        /// <summary>
        /// Emum defines LOG level: in some cases only high level exceptions could be LOG. Some times log also only WARNING and more important situations
        /// </summary>
        public enum LoggingLevel : int
        {
            /// <summary>
            /// A higher level lets more entries through: High passes only Error, and All passes
            /// Debug as well.
            /// </summary>
            High = 1,
            HighAndMidium = 2,
            All = 3,
        };
        
        /// <summary>
        /// The template may hold the token "&lt;DayOfWeek&gt;", which MakeLogFile replaces with a
        /// three-letter day name.
        /// </summary>
        static string _logFilePathTemplate;
        /// <summary>
        /// This is the resolved path, and it stays null until the first write runs MakeLogFile.
        /// </summary>
        static string _logFilePath;
        /// <summary>
        /// Holds the day abbreviation the path was last resolved for. Setting it to null forces a
        /// new resolution on the next write.
        /// </summary>
        static string _LastDayOfWeek = null;

        static private FileInfo _File;
        static String _sourceName = null;
        static String _sourceType = null;
        

        static private LoggingLevel _loggingLevel =  LoggingLevel.HighAndMidium;

        /// <summary>
        /// This stays null when no event log could be opened, and every write checks it before
        /// using it.
        /// </summary>
        static EventLog myLog = null;


        static Logger()
        {
            // The template must be set before MakeEventLog runs, because a failure there calls
            // WriteException, which resolves the file path from the template.
            SetLogFilePath(null);
            MakeEventLog(null);
        }
        /// <summary>
        /// Applies the config settings and recreates the event log object. Each source key is read
        /// in its mixed-case form first and then in lowercase, and if both are empty MakeEventLog
        /// falls back to the defaults again.
        /// </summary>
        public static void SetLogParams(string logPath)
        {
            SetLogFilePath(logPath);
            String loggingLevelStr = ConfigurationManager.AppSettings["LoggingLevel"];

            _sourceName = ConfigurationManager.AppSettings["EventLogSourceName"];
            _sourceType = ConfigurationManager.AppSettings["EventLogSourceType"];

            if (string.IsNullOrEmpty(_sourceName))
            {
                _sourceName = ConfigurationManager.AppSettings["eventlogsourcename"];
            }

            if (string.IsNullOrEmpty(_sourceType))
            {
                _sourceType = ConfigurationManager.AppSettings["eventlogsourcetype"];
            }


            MakeEventLog(loggingLevelStr);
        }
        /// <summary>
        /// An empty or null path gives the default template under the roaming ApplicationData
        /// folder. Clearing _LastDayOfWeek makes the next write use the new template.
        /// </summary>
        private static void SetLogFilePath(string logPath)
        {
            if (String.IsNullOrEmpty(logPath))
				logPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Welvitec\\CommonLogs\\<DayOfWeek>\\logger.log";
            _logFilePathTemplate = logPath;
            _LastDayOfWeek = null;
        }

        /// <summary>
        /// Sets default source names, parses the logging level and opens the event log, creating
        /// the source if it does not yet exist. Any exception not caught inside lands in the outer
        /// catch, which leaves file logging only.
        /// </summary>
        private static void MakeEventLog(String loggingLevelStr)
        {
            try
            {
                //---- default values (if they aren't set in config file have been used)
                if (String.IsNullOrEmpty(_sourceName))
                {
                    _sourceName = "Logger";
                }
                if (String.IsNullOrEmpty(_sourceType))
                {
                    _sourceType = "Welvitec";
                }



                if (!string.IsNullOrEmpty(loggingLevelStr))
                {
                    try
                    {
                        // The number is cast directly, so "1" gives High and only Error entries
                        // pass WriteText. Non-numeric text falls back to HighAndMidium.
                        _loggingLevel = (LoggingLevel)Int32.Parse(loggingLevelStr);
                    }
                    catch
                    {
                        //---- an unattended value in config file
                        _loggingLevel = LoggingLevel.HighAndMidium;
                    }
                }
                else
                {
                    _loggingLevel = LoggingLevel.HighAndMidium;
                }

                if (!EventLog.SourceExists(_sourceName))
                {
                    try
                    {
                        // If the source cannot be created, the fallback log with source
                        // "Application" is used and the method returns early, which skips the
                        // registry settings.
                        EventLog.CreateEventSource(_sourceName, _sourceType);
                    }
                    catch
                    {
                        //---- We are not able to set our own source; and we have been used a general source
                        myLog = new EventLog();
                        myLog.Source = "Application";

                        return;
                    }

                    // OpenSubKey walks to the key named after _sourceType under the Eventlog
                    // services key and opens it for writing. A missing key, or a null from any
                    // step, throws and is ignored. The size written is 8192 * 1024 = 8,388,608
                    // bytes.
                    try
                    {
                        //---- We are able to set our own source; so we try to set "Windoes Event Viewer" options;
                        RegistryKey rkey =
                            Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM").OpenSubKey("CurrentControlSet").OpenSubKey("Services").OpenSubKey("Eventlog").OpenSubKey(_sourceType, RegistryKeyPermissionCheck.ReadWriteSubTree);

                        // Remove the event retention limit of the log.
                        rkey.SetValue("Retention", 0, RegistryValueKind.DWord);

                        // Set the log size to 8M
                        rkey.SetValue("MaxSize", 8192 * 1024, RegistryValueKind.DWord);

                    }
                    catch
                    {
                        //---- skip any exception;
                    }
                }

                // Reached when the source already existed or was just created.
                myLog = new EventLog();
                myLog.Source = _sourceName;
            }
            catch (Exception e)
            {
                // After this failure, WriteException writes to the file only. Clearing
                // _LastDayOfWeek afterwards makes the next write resolve the path again.
                myLog = null;
                WriteException(e, ". Cannot open EventLog. Maybe you have not right.");
                _LastDayOfWeek = null;
            }
        }

        /// <summary>
        /// The getter returns the resolved path, which is null before the first write. The setter
        /// replaces only the template, so the getter shows the new path only after the next write.
        /// </summary>
        public static String LogFilePath
        {
            get { return _logFilePath; }
            set { _logFilePathTemplate = value; _LastDayOfWeek = null; }
        }


        /// <summary>
        /// On a Monday, "...\&lt;DayOfWeek&gt;\logger.log" becomes "...\Mon\logger.log", so seven
        /// folders are reused week after week. This runs only when the day changes, so the age
        /// check runs on the first write of each day. For example, a file created on the 1st is
        /// recreated on the 8th, because 1 + 7 &lt;= 8.
        /// </summary>
        private static void MakeLogFile() // arrangement needless log files
        {
            DateTime now = DateTime.Today;
            _LastDayOfWeek = now.DayOfWeek.ToString().Substring(0, 3);
            _logFilePath = _logFilePathTemplate.Replace(@"<DayOfWeek>", _LastDayOfWeek);

            try
            {
                // get the file
                _File = new FileInfo(_logFilePath);

                // create the folder if it doesn't exit
                if ((_File.Directory != null) && !_File.Directory.Exists)
                    _File.Directory.Create();

                // Create and Open it if don't exists
                if (!_File.Exists)
                {
                    // Create returns an open stream, which is closed at once so the later
                    // AppendText can open the file.
                    _File.Create().Close();
                }
                else if (_File.CreationTime.Date.AddDays(7) <= DateTime.Today.Date)
                {
                    RecreateLogFile();

                }
            }
            catch (Exception ex)
            {
                // Errors while preparing the file are reported only to the event log, never
                // rethrown.
                if (myLog != null)
                    myLog.WriteEntry(ex.Message, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Reading this property resolves the path again, so a write made after midnight goes to
        /// the new day's file.
        /// </summary>
        static private FileInfo CurrentFile
        {
            get
            {
                SetLogFile();
                return _File;
            }
            set
            {
                _File = value;
            }
        }

        private static void SetLogFile()
        {
            // A null _LastDayOfWeek never equals the day name, so clearing it always forces
            // MakeLogFile.
            if (_LastDayOfWeek != DateTime.Today.DayOfWeek.ToString().Substring(0, 3))
            {
                MakeLogFile();
            }
        }

        /// <summary>
        /// Write about Exception to the log (Error level).
        /// </summary>
        /// <param name="e">Exception to log</param>
        /// <param name="extraInfo">Custom info. Could be null</param>

        public static void WriteException(
                                    Exception e)
        {
            WriteException(e, null);
        }
        public static void WriteException(
                                    Exception e,
                                    String extraInfo)
        {
            // Puts the type, message and stack trace on indented lines after the prefix. Any
            // extraInfo is appended after the stack trace on the same line.
            String Text = GetEntryGeneralInfo() +
                                            ": \r\n" +
                                            "                                            Exception of Type " + e.GetType() +
                                            "\r\n" +
                                            "                                            Error message : " + e.Message +
                                            "\r\n" +
                                            "                                            Stack Trace : " + e.StackTrace;

            if (extraInfo != null)
                Text += " " + extraInfo;

            // WriteException ignores _loggingLevel and writes every time.
            if (myLog != null)
                myLog.WriteEntry(Text, EventLogEntryType.Error);

            try
            {
                SetLogFile();
                if (_logFilePath != null && _logFilePath != "")
                {
                    if (!File.Exists(_logFilePath))
                    {
                        try
                        {
                            File.Create(_logFilePath).Close();

                            if (!File.Exists(_logFilePath))
                                return;
                        }
                        catch
                        {
                            return;
                        }
                    }

                    try
                    {
                        // The type lock makes appends within this process run one at a time. An
                        // IOException, such as the file being held by another process, passes the
                        // text to a new thread. Threads are foreground by default, so a pending
                        // retry keeps the process alive until it succeeds.
                        lock (typeof(Logger))
							using (StreamWriter sw = CurrentFile.AppendText())
							{
								sw.WriteLine(Text);
								sw.Close();
							}
                    }
                    catch (IOException)
                    {
                        Thread BackgtoundThread =
                                new Thread(new ParameterizedThreadStart(DoTryingToWriteText));
                        BackgtoundThread.Start(Text);
                    }
                }
            }
            catch (Exception ex)
            {
                if (myLog != null)
                    myLog.WriteEntry(ex.Message, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Filters by level, writes to the event log with a matching entry type, then appends to
        /// the file using the same steps as WriteException.
        /// </summary>
        public static void WriteText(String Text, InfoImportance importance)
        {
            EventLogEntryType evenLogEntryType;

            String EntryAdditionalInfo = GetEntryGeneralInfo() + ": " + Text;

            // Importance and level share numbers, so an entry is written when its importance is no
            // larger than the level. For example, with HighAndMidium (2), Error (1) and Medium (2)
            // are written and Debug (3) is dropped.
            if (_loggingLevel >= (LoggingLevel)importance)
            {
                switch (importance)
                {
                    case InfoImportance.Error:
                        evenLogEntryType = EventLogEntryType.Error;
                        break;
                    case InfoImportance.Medium:
                        evenLogEntryType = EventLogEntryType.Warning;
                        break;
                    case InfoImportance.Debug:
                        evenLogEntryType = EventLogEntryType.Information;
                        break;
                    // Reached only by numbers cast into InfoImportance that are not named members.
                    default:
                        evenLogEntryType = EventLogEntryType.Information;
                        break;
                }


                if (myLog != null)
                    myLog.WriteEntry(EntryAdditionalInfo, evenLogEntryType);

                try
                {
                    SetLogFile();
                    if (_logFilePath != null && _logFilePath != "")
                    {
                        if (!File.Exists(_logFilePath))
                        {
                            try
                            {
                                File.Create(_logFilePath).Close();

                                if (!File.Exists(_logFilePath))
                                    return;
                            }
                            catch
                            {
                                return;
                            }
                        }
                        try
                        {
                            lock (typeof(Logger))
							using (StreamWriter sw = CurrentFile.AppendText())
							{
								sw.WriteLine(EntryAdditionalInfo);
								sw.Close();
							}
                        }
                        catch (IOException)
                        {
                            Thread BackgtoundThread =
                                    new Thread(new ParameterizedThreadStart(DoTryingToWriteText));
                            BackgtoundThread.Start(EntryAdditionalInfo);
                        }
                    }
                }
                catch (Exception e)
                {
                    if (myLog != null)
                        myLog.WriteEntry(e.Message, EventLogEntryType.Error);
                }
            }
        }

        /// <summary>
        /// Builds the "time:thread-name thread" prefix padded to 43 characters so the messages line
        /// up. A thread without a name adds nothing before " thread". A 30-character prefix gets 13
        /// spaces, and a prefix of 43 or more characters is left as it is.
        /// </summary>
        private static String GetEntryGeneralInfo()
        {

            String prefix = DateTime.Now + ":" + Thread.CurrentThread.Name + " thread";
            String paddedPrefix;
            try
            {
                if (prefix.Length < 43)
                    paddedPrefix = prefix + "                                                    ".Substring(0, 43 - prefix.Length);
                else
                    paddedPrefix = prefix;
            }
            catch (Exception e)
            {
                if (myLog != null)
                    myLog.WriteEntry("Logger.GetEntryGeneralInfo - " + e.Message, EventLogEntryType.Error);
                paddedPrefix = prefix;
            }

            return paddedPrefix;
        }
        private static void DoTryingToWriteText(Object Text)
        {
            // This cycle only stops once the entry was successfully written. Each try takes the
            // type lock on its own, so other writers in this process go on while the file is held.
            while (!TryToWriteToLog(Text as String))
            {
                // We sleep, waiting for the file to be released:
                Thread.Sleep(1000);
            }
        }
        /// <summary>
        /// Returns true only after the line is written. Only IOException is caught here, and any
        /// other exception leaves this method.
        /// </summary>
        private static Boolean TryToWriteToLog(String Text)
        {
            try
            {
                // try to create file and write entry in it:
                lock (typeof(Logger))
				using (StreamWriter sw = CurrentFile.AppendText())
				{
					sw.WriteLine(Text);
					sw.Close();
					return true;
				}
            }
            catch (IOException)
            {
                // Return false if there was some other process locking the file, so we cannot write nothing into the log.
                return false;
            }
        }

        /// <summary>
        /// Deletes and recreates the current file under a lock on the FileInfo object rather than
        /// the type. It depends on _File having been set by MakeLogFile.
        /// </summary>
        public static void RecreateLogFile()
        {

            try
            {
                lock (_File)
                {
                    _File.Delete();
                    _File.Create().Close();
                    // Setting the creation time makes the seven-day age check in MakeLogFile count
                    // from this moment.
                    _File.CreationTime = DateTime.Now;
                }
            }
            catch (IOException ex)
            {
                if (myLog != null)
                    myLog.WriteEntry("Logger.RecreateLogFile - " + ex.Message, EventLogEntryType.Error);
            }
        }


    }
}
