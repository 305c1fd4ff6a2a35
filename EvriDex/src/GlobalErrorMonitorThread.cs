using System;
using System.Threading;
using System.Windows.Forms;

using PdeDeviceLib;
using PdeManager;

namespace EvriDex
{
    /// <summary>
    /// Watches the devices found for errors in the background (global error monitoring): every
    /// few seconds it reads the AER status of their ports, as the "Global Errors" screen does,
    /// and turns the status bar's error indicator red while any error is set.
    /// </summary>
    public class GlobalErrorMonitorThread
    {
        private static GlobalErrorMonitorThread singleton;
        /// <summary>
        /// This is the wait between the end of one pass and the start of the next, so the time a
        /// pass takes adds to it.
        /// </summary>
        private static int PollInterval = 2000;    // ms

        private Thread thread;
        private ManualResetEvent stopEvent = new ManualResetEvent(false);

        public GlobalErrorMonitorThread()
        {
        }

        /// <summary>
        /// The one monitor of the application.
        /// </summary>
        public static GlobalErrorMonitorThread GetInstance()
        {
            if (singleton == null)
            {
                singleton = new GlobalErrorMonitorThread();
            }
            return singleton;
        }

        /// <summary>
        /// Starts watching, if not watching yet.
        /// </summary>
        public void Start()
        {
            if (thread != null)
            {
                return;
            }
            // Reset so the monitor can start again after Stop has set the event.
            stopEvent.Reset();
            thread = new Thread(new ThreadStart(Run));
            // A background thread does not keep the process alive on exit.
            thread.IsBackground = true;
            thread.Name = "GlobalErrorMonitor";
            thread.Start();
        }

        /// <summary>
        /// Stops watching and waits for the last reading to end.
        /// </summary>
        public void Stop()
        {
            if (thread == null)
            {
                return;
            }
            stopEvent.Set();
            // This blocks until the current pass ends. ShowErrorFound only posts with BeginInvoke,
            // so joining on the window's thread does not wait on it.
            thread.Join();
            thread = null;
        }

        private void Run()
        {
            // The first pass runs at once. Stop is seen only between passes.
            do
            {
                bool errorFound = false;
                PdeDeviceManager deviceMgr = PdeMgrFactory.GetFactory().DeviceManager;
                // The device list is read on every pass, so devices found later are included.
                foreach (PdeDeviceKey key in deviceMgr.RemoteDeviceKeys)
                {
                    try
                    {
                        // Once any device reports errors, errorFound stays true for the pass. A
                        // device that throws counts as having no errors.
                        errorFound |= PecGlobalErrorsForm.ReadErrors(deviceMgr.GetDevice(key, PdeDeviceAccessMode.REMOTE)).Count > 0;
                    }
                    catch (Exception)
                    {
                        // A device that cannot be read now is read again next time.
                    }
                }
                // The result is posted on every pass, so the indicator clears once no errors
                // remain.
                ShowErrorFound(errorFound);
            }
            while (!stopEvent.WaitOne(PollInterval, false));
        }

        /// <summary>
        /// Sets the status bar's indicator on the thread of the window.
        /// </summary>
        private static void ShowErrorFound(bool errorFound)
        {
            PecProgressForm statusForm = PecFormManager.Mgr.ProgressBar;
            // BeginInvoke needs a live window handle, so the update is dropped until one exists.
            if (statusForm.IsDisposed || !statusForm.IsHandleCreated)
            {
                return;
            }
            statusForm.BeginInvoke(new MethodInvoker(delegate { statusForm.GlobalErrorDetected = errorFound; }));
        }
    }
}
