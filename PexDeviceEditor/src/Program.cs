using System;
using System.Windows.Forms;
namespace PexDeviceEditor
{
    static class Program
    {
        /// <summary>
        /// The main entry point of the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Runs the editor form's message loop on this thread; the process ends when that form
            // closes.
            Application.Run(new PexDeviceEditor());
        }
    }
}
