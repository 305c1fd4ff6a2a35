/*
 * Writes log entries to a text file. The constructor makes sure the target directory exists, falls
 * back to /tmp if creating it throws an IOException, and then opens the file for appending. Each
 * log method wraps its text in the matching message class, writes the formatted line and flushes
 * at once, so an entry is on disk as soon as the call returns.
 */
using System;
using System.Windows.Forms;
using System.IO;
using PdeUtilities;

namespace PdeUtilities
{
    public class PdeFileLogger : PdeLoggerBase
    {
        StreamWriter writer;
        private string filename = "";

        public PdeFileLogger(string path, string filename)
        {
            this.filename = filename;
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (IOException)
                {
                    //write to /tmp as the log directory could not be created
                    path = "/tmp";
                    // The fallback directory is created only if it is missing, and a failure here
                    // is not caught, so it propagates out of the constructor.
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }
            }
                
                
            // Append mode (true) keeps existing content when the same file name is opened again.
            writer = new StreamWriter(path + '/' + filename , true);
        }

        public override void logError(string s)
        {
            PdeErrorMessage msg = new PdeErrorMessage(s);
            writer.WriteLine(msg.FormattedMessage);
            writer.Flush();
        }



          

        /// <summary>
        /// Writes the exception message and its stack trace as two separate ERROR lines, followed
        /// by a blank line.
        /// </summary>
        public override void logError(Exception e)
        {
            PdeErrorMessage msg = new PdeErrorMessage(e.Message);
            writer.WriteLine(msg.FormattedMessage);
            writer.Flush();

            msg = new PdeErrorMessage(e.StackTrace);
            writer.WriteLine(msg.FormattedMessage);
            writer.WriteLine();
            writer.Flush();
        }
 

        /// <summary>
        /// Warning, info and debug entries are each followed by a blank separator line; errors
        /// logged from a string are not.
        /// </summary>
        public override void logWarning(string s)
        {
            PdeWarningMessage msg = new PdeWarningMessage(s);
            writer.WriteLine(msg.FormattedMessage);
            writer.WriteLine();
            writer.Flush();
        }


        public override void logInfo(string s)
        {
            PdeInfoMessage msg = new PdeInfoMessage(s);
            writer.WriteLine(msg.FormattedMessage);
            writer.WriteLine();
            writer.Flush();
        }


        public override void logDebug(string s)
        {
            PdeDebugMessage msg = new PdeDebugMessage(s);
            writer.WriteLine(msg.FormattedMessage);
            writer.WriteLine();
            writer.Flush();
        }
    }
}
