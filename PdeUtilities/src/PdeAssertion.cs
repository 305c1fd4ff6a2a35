using System;
using System.IO;
using System.Diagnostics;

using System.Windows.Forms;

namespace PdeUtilities
{
    public class PdeAssertion
    {
        /// <summary>
        /// Asserts a boolean condition, if true
        /// else assert failure exception pops up
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="message"></param>
        public static void Assert(bool condition, string message)
        {
            // Nothing happens when the condition holds; a false condition shows a dialog and asks
            // the application to exit.
            if (!condition)
            {
                try
                {
                    string assertMsg = "Message: " + message + Environment.NewLine;

                    // Passing true captures file names and line numbers where symbols exist;
                    // without them GetFileName returns null and GetFileLineNumber returns 0, and
                    // the checks below skip both.
                    StackTrace t = new StackTrace(true);
                    string methodCallees = "";

                    /*
                     * There will be at least 2 stack frames
                     * one for this function, other for its caller
                     * something bad has happend if we don't have 
                     * atleast 2 frames
                     * also, in release builds, the debug info (fileName, LineNumber)
                     * would not be available so checking for one.
                     */ 
                    for ( int idx = 1; idx < t.FrameCount; idx++ )
                    {
                        StackFrame frm = t.GetFrame(idx);
                        string methodName = frm.GetMethod().Name;

                        methodCallees += "\tLocation: " + methodName + "(...)";

                        string fileName = frm.GetFileName();
                        if (fileName != null)
                        {
                            methodCallees += " in " + Path.GetFileName(frm.GetFileName());
                        }

                        int lineno = frm.GetFileLineNumber();
                        if (lineno != 0)
                            methodCallees += " at " + lineno;

                        methodCallees += Environment.NewLine;
                    }

                    assertMsg += methodCallees;

                    /*
                     * Throw up an assertion exception, for the design environment
                     * to catch at millions of places and cry "almost resume".
                     */
                    throw new PdeAssertionFailureException("Assertion Failed.", assertMsg);
                }
                catch (PdeAssertionFailureException e)
                {
                    // The exception is thrown and caught inside this method, so callers never see
                    // it; its Message already holds the header, a newline and the frame list.
                    string eMsg = "";
                    eMsg += e.Message + Environment.NewLine;
                    MessageBox.Show(eMsg, "Pex-Device-Editor Assertion Failed!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Exit only asks the message loops to end, so control still returns to the
                    // caller of Assert.
                    Application.Exit();
                }
            }
        }
    }
}
