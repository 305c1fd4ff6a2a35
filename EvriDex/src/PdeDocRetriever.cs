/*
 * Holds one device's name, revision, port number and DMA flag, and hands documentation queries to
 * the shared document manager. Both queries key on the device and revision joined by a hyphen.
 */
using System.Windows.Forms;

namespace EvriDex
{
    /// <summary>
    /// Retrieves documentation URL.
    /// </summary>
    public class PdeDocRetriever
    {
        private bool isDma;
        private string device = "";
        private string revision = "";
        private int ntport = -1;

        private PdeManager.PdeDocManager Mgr = PdeManager.PdeMgrFactory.GetFactory().DocManager;

        public PdeDocRetriever(string device, string revision, int ntport, bool isDma)
        {
            this.device = device;
            this.revision = revision;
            this.ntport = ntport;
            this.isDma = isDma;
        }

        public bool IsDocEnabled()
        {
            return Mgr.IsDocEnabled(device + "-" + revision);
        }

        public string GetURL(uint absoluteAddr)
        {
            // Only URL construction uses the port number and DMA flag. For device "X" and revision
            // "B", both methods pass the key "X-B".
            return Mgr.ConstructURL(device + "-" + revision, absoluteAddr, ntport, isDma);
        }
    }
}
