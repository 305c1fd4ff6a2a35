/*
 * Provides console, dialog and file logging behind one shared handler, plus the message formatting
 * and exception base types they use. PdeLoggerBase writes formatted lines to the console, and
 * PdeDialogLogger and PdeFileLogger override its methods to show message boxes or append to a file
 * instead. Each entry is wrapped in a level-specific message class whose FormattedMessage puts the
 * PdeLoggerCommons timestamp and the level name in front of the text. PdeLogHandler.logger returns
 * one shared handler; SetLogPath and then CreateLoggers must run before any log call, because both
 * loggers stay null until CreateLoggers creates them. Every handler call shows a dialog, and it
 * also writes to the file when Mode is TEXT_AND_UI.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Globalization;
using PdeUtilities;


namespace PdeUtilities
{
    /// <summary>
    /// Default logger that writes each entry to the console as a single formatted line; the
    /// overloads that take a title ignore it.
    /// </summary>
    public class PdeLoggerBase
    {
        public PdeLoggerBase()
        {
        }

        public virtual void logError(string s)
        {
            PdeErrorMessage msg = new PdeErrorMessage(s);
            Console.WriteLine(msg.FormattedMessage);
        }

        public virtual void logError(string title, string s)
        {
            PdeErrorMessage msg = new PdeErrorMessage(s);
            Console.WriteLine(msg.FormattedMessage);
        }

        /// <summary>
        /// Logs only the exception's stack trace, not its message. For an exception that was never
        /// thrown, StackTrace is null, so the line ends right after the level marker.
        /// </summary>
        public virtual void logError(Exception e)
        {
            PdeErrorMessage msg = new PdeErrorMessage(e.StackTrace);
            Console.WriteLine(msg.FormattedMessage);
        }

        public virtual void logError(string title, Exception e)
        {
            PdeErrorMessage msg = new PdeErrorMessage(e.StackTrace);
            Console.WriteLine(msg.FormattedMessage);
        }

        public virtual void logWarning(string s)
        {
            PdeWarningMessage msg = new PdeWarningMessage(s);
            Console.WriteLine(msg.FormattedMessage);
        }

        public virtual void logWarning(string title, string s)
        {
            PdeWarningMessage msg = new PdeWarningMessage(s);
            Console.WriteLine(msg.FormattedMessage);
        }

        public virtual  void logInfo(string s)
        {
            PdeInfoMessage msg = new PdeInfoMessage(s);
            Console.WriteLine(msg.FormattedMessage);
        }

        public virtual void logInfo(string title, string s)
        {
            PdeInfoMessage msg = new PdeInfoMessage(s);
            Console.WriteLine(msg.FormattedMessage);
        }

        public virtual  void logDebug(string s)
        {
            PdeDebugMessage msg = new PdeDebugMessage(s);
            Console.WriteLine(msg.FormattedMessage);
        }

        public virtual void logDebug(string title, string s)
        {
            PdeDebugMessage msg = new PdeDebugMessage(s);
            Console.WriteLine(msg.FormattedMessage);
        }
    }


    /// <summary>
    /// Shows each entry in a modal message box whose icon matches its level. Without a title, the
    /// level name, such as ERROR, becomes the caption.
    /// </summary>
    public class PdeDialogLogger : PdeLoggerBase
    {
        private IPostMessage writer;

        public PdeDialogLogger(IPostMessage writer)
        {
            this.writer = writer;
        }

        public PdeDialogLogger()
        {
        }


        public override void logError(string s)
        {
            MessageBox.Show(s, PdeLoggerCommons.DebugLevel.ERROR.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public override void logError(string title, string s)
        {
            MessageBox.Show(s, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Shows only the exception's message, whereas the file logger also writes the stack trace.
        /// </summary>
        public override void logError(Exception e)
        {
            MessageBox.Show(e.Message, PdeLoggerCommons.DebugLevel.ERROR.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public override void logError(string title, Exception e)
        {
            MessageBox.Show(e.Message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public override void logWarning(string s)
        {
            MessageBox.Show(s, PdeLoggerCommons.DebugLevel.WARNING.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public override void logWarning(string title, string s)
        {
            MessageBox.Show(s, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public override void logInfo(string s)
        {
            MessageBox.Show(s, PdeLoggerCommons.DebugLevel.INFO.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public override void logInfo(string title, string s)
        {
            MessageBox.Show(s, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Debug entries are shown with the Information icon, the same icon as info entries.
        /// </summary>
        public override void logDebug(string s)
        {
            MessageBox.Show(s, PdeLoggerCommons.DebugLevel.DEBUG.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public override void logDebug(string title, string s)
        {
            MessageBox.Show(s, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

    }

    /// <summary>
    /// Holds the raw text. FormattedMessage is not declared here but separately in each subclass,
    /// so a caller needs the concrete subclass type to reach it.
    /// </summary>
    public class PdeMessageBase
    {
        protected string message = "";

        public PdeMessageBase(string message)
        {
            this.message = message;
        }

        public string MessageString
        {
            get
            {
                return message;
            }
        }
    }

    public class PdeInfoMessage: PdeMessageBase
    {
        public PdeInfoMessage(string message):base(message)
        {
        }

        public string FormattedMessage
        {
            get
            {
                // The result reads like "MM-dd-yy hh-mm: INFO>> text", with the first part filled
                // in from the current local time.
                return PdeLoggerCommons.GetTime() + ": " + PdeLoggerCommons.DebugLevel.INFO.ToString() + ">> " + message;
            }
        }
    }

    public class PdeWarningMessage : PdeMessageBase
    {
        public PdeWarningMessage(string message)
            : base(message)
        {
        }

        public string FormattedMessage
        {
            get
            {
                return PdeLoggerCommons.GetTime() + ": " + PdeLoggerCommons.DebugLevel.WARNING.ToString() + ">> " + message;
            }
        }
    }




    public static class PdeLoggerCommons
    {
        public static string LOG_FILE_PREFIX = "pde_log";


        /// <summary>
        /// The name carries a timestamp precise only to the minute. Two CreateLoggers calls within
        /// the same minute therefore get the same name, and because PdeFileLogger appends, they
        /// write to one file.
        /// </summary>
        public static string GetLogFileName()
        {
            return LOG_FILE_PREFIX + "_" + PdeLoggerCommons.GetTime() + ".txt";
        }

        /// <summary>
        /// Uses a 12-hour clock (hh) with no AM/PM marker, so a morning time and an evening time
        /// print alike. It uses hyphens rather than colons, which keeps the result valid inside the
        /// file name built by GetLogFileName.
        /// </summary>
        public static string GetTime()
        {
            string format = "MM-dd-yy hh-mm";
            return DateTime.Now.ToString(format, DateTimeFormatInfo.InvariantInfo);
        }

        public enum DebugLevel
        {
            ERROR = 1,
            WARNING = 2,
            INFO = 3,
            DEBUG = 4
        }

        /// <summary>
        /// DEFAULT is an alias of UI, so the two compare equal; only TEXT_AND_UI turns on file
        /// logging in PdeLogHandler.
        /// </summary>
        public enum Modes
        {
            UI = 1,
            TEXT_AND_UI = 2,
            DEFAULT = UI //UI only
        };
    }

    public class PdeLogHandler
    {
        /// <summary>
        /// Created on the first access of the logger property and reused afterwards.
        /// </summary>
        static private PdeLogHandler instance = null;
        private static string LOGDIR = "pde_log";

        /// <summary>
        /// Starts at 0, which matches no Modes member, so file logging stays off until Mode is set
        /// to TEXT_AND_UI.
        /// </summary>
        private PdeLoggerCommons.Modes loggerMode; //Determines if the log is to be displayed only in UI or save also to file
        private IPostMessage msgInterface; //Concrete writer which will Display to UI
        private PdeFileLogger fLogger; //File Logger
        private PdeDialogLogger dLogger; //Dialog Logger
        private string pdePath = ""; //Path of the PDE

        /// <summary>
        /// The constructor is public, so handlers other than the shared one can be created, each
        /// with its own loggers, path and mode.
        /// </summary>
        public PdeLogHandler()
        {
        }

        public static PdeLogHandler logger
        {
            get
            {
                if (instance == null)
                {
                    instance = new PdeLogHandler();
                }
                return instance;
            }
        }

        public PdeFileLogger FileLogger
        {
            get
            {
                return fLogger;
            }
        }

        /// <summary>
        /// Must be called before CreateLoggers, which reads pdePath. With the default empty path,
        /// the log directory becomes "/pde_log".
        /// </summary>
        public void SetLogPath(string path)
        {
            pdePath = path;
        }

        /// <summary>
        /// Example: with path C:\Pde, the file logger targets C:\Pde/pde_log and a file named like
        /// pde_log_MM-dd-yy hh-mm.txt, creating the directory if needed. Each call replaces both
        /// loggers.
        /// </summary>
        public void CreateLoggers()
        {
            String filename = PdeLoggerCommons.GetLogFileName();
            fLogger = new PdeFileLogger( pdePath + "/" + LOGDIR, filename);
            dLogger = new PdeDialogLogger();
        }

        /*
         * Accessors to various members of this class. 
         */
        public PdeLoggerCommons.Modes Mode
        {
            set
            {
                this.loggerMode = value;
            }

            get
            {
                return this.loggerMode;
            }
        }

        public IPostMessage MsgInterface
        {
            set
            {
                this.msgInterface = value;
            }
            
            get
            {
                return this.msgInterface;
            }
        }

        /*
         * Call this function to log with debug being sent to the log file
         * as well as the UI.
         */
        public void logError(string msg)
        {
            // The dialog comes first and is modal, so the file entry is written only after the
            // user closes the box.
            dLogger.logError(msg);
            if (loggerMode == PdeLoggerCommons.Modes.TEXT_AND_UI)
            {
                fLogger.logError(msg);
            }
        }

        /// <summary>
        /// The title goes only to the dialog; the file entry records just the message.
        /// </summary>
        public void logError(string title, string msg)
        {
            dLogger.logError(title, msg);
            if (loggerMode == PdeLoggerCommons.Modes.TEXT_AND_UI)
            {
                fLogger.logError(msg);
            }
        }

        /// <summary>
        /// The dialog shows only the exception message, while the file logger writes both the
        /// message and the stack trace.
        /// </summary>
        public void logError(Exception e)
        {            
            dLogger.logError(e);
            if (loggerMode == PdeLoggerCommons.Modes.TEXT_AND_UI)
            {
                fLogger.logError(e);
            }
        }

        public void logError(string title, Exception e)
        {            
            dLogger.logError(title, e);
            if (loggerMode == PdeLoggerCommons.Modes.TEXT_AND_UI)
            {
                fLogger.logError(e);
            }
        }

        public void logWarning(string s)
        {
            dLogger.logWarning(s);
            if (loggerMode == PdeLoggerCommons.Modes.TEXT_AND_UI)
            {
                fLogger.logWarning(s);
            }
        }

        public void logWarning(string title, string s)
        {
            dLogger.logWarning(title, s);
            if (loggerMode == PdeLoggerCommons.Modes.TEXT_AND_UI)
            {
                fLogger.logWarning(s);
            }
        }

        public void logInfo(string s)
        {
            dLogger.logInfo(s);
            if (loggerMode == PdeLoggerCommons.Modes.TEXT_AND_UI)
            {
                fLogger.logInfo(s);
            }
        }

        public void logInfo(string title, string s)
        {
            dLogger.logInfo(title, s);
            if (loggerMode == PdeLoggerCommons.Modes.TEXT_AND_UI)
            {
                fLogger.logInfo(s);
            }
        }

        public void logDebug(string s)
        {
            dLogger.logDebug(s);
            if (loggerMode == PdeLoggerCommons.Modes.TEXT_AND_UI)
            {
                fLogger.logDebug(s);
            }
        }

        public void logDebug(string title, string s)
        {
            dLogger.logDebug(title, s);
            if (loggerMode == PdeLoggerCommons.Modes.TEXT_AND_UI)
            {
                fLogger.logDebug(s);
            }
        }

    }

    /*
     * Exceptions Class
     */
    public class PdeException : ApplicationException
    {
        /// <summary>
        /// Set only by subclasses that receive a separate header, so it stays null for exceptions
        /// built through the constructors of this class.
        /// </summary>
        protected string exceptionHeader;
        
        public PdeException()
        {
            LogException();
        }

        public PdeException(string msg)
            : base(msg)
        {
            LogException();
        }

        public PdeException(string msg, Exception inner)
            : base(msg, inner)
        {
            LogException();
        }

        protected PdeException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            LogException();
        }

        /// <summary>
        /// Has an empty body, so the calls from each constructor do nothing.
        /// </summary>
        protected void LogException()
        {
        }

        public string Header
        {
            get
            {
                return exceptionHeader;
            }
        }
    }

    public class PdeAssertionFailureException : PdeException
    {
        /// <summary>
        /// Message becomes header, newline, details; for example, "Assertion Failed." and "x" give
        /// "Assertion Failed." + Environment.NewLine + "x", while Header returns only "Assertion
        /// Failed.".
        /// </summary>
        public PdeAssertionFailureException (string header, string msg)
            : base(header + Environment.NewLine + msg)
        {
            this.exceptionHeader = header;
        }
    }

    public class PdeErrorMessage : PdeMessageBase
    {
        public PdeErrorMessage(string message)
            : base(message)
        {
        }

        public string FormattedMessage
        {
            get
            {
                // Same layout as the other message classes, with ERROR as the level name.
                return PdeLoggerCommons.GetTime() + ": " + PdeLoggerCommons.DebugLevel.ERROR.ToString() + ">> " + message;
            }
        }
    }
}
