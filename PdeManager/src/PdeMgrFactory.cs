/*
 * Creates the application's managers once, on the first GetFactory call, and keeps them for later
 * lookups. The constructor settles the data folder, and Start then brings up the managers in a
 * fixed order. Logging comes first, then the configuration manager, whose entries name the files
 * the later managers load. The settings manager is built before the device manager because the
 * device manager takes its host list from it. DestroyMangers stores the settings and drops the
 * instance, so a later GetFactory builds and starts a new one.
 */
using System;
using System.Collections.Generic;
using System.Net;
using PdeDeviceLib;
using PdeUtilities;

namespace PdeManager
{
    /// <summary>
    /// Starts and holds the managers of the application: settings, logging,
    /// configuration, common data, information, port configuration,
    /// documentation and devices. The files they load are named in pde_cfg.xml.
    /// </summary>
    public class PdeMgrFactory
    {
        /// <summary>
        /// Null until GetFactory runs, and null again after DestroyMangers.
        /// </summary>
        private static PdeMgrFactory factory;

        private string path;
        private bool isDisposing;
        private PdeApplicationSettingMgr settingMgr;
        private PdePortConfigMgr portCfgMgr;
        private PdeDocManager docManager;
        private PdeDeviceManager deviceManager;

        public static PdeMgrFactory GetFactory()
        {
            if (factory == null)
            {
                // The field is assigned before Start, so a GetFactory call made while Start runs
                // gets this same instance and does not start a second one.
                factory = new PdeMgrFactory();
                factory.Start();
            }
            return factory;
        }

        private PdeMgrFactory()
        {
            // Falls back to the executable's base directory when the stored path is null or empty,
            // so the index below never sees an empty string.
            path = new PdeSettings().PdePath;
            if (path == null || path == "")
                path = AppDomain.CurrentDomain.BaseDirectory;
            // Ensures a trailing separator so file names from the configuration can be appended
            // directly, e.g. "D:\tools" becomes "D:\tools" followed by SLASH.
            if (path[path.Length - 1] != PdeCommons.SLASH)
                path += PdeCommons.SLASH;
        }

        private void Start()
        {
            PdeLogHandler.logger.SetLogPath(path);
            PdeLogHandler.logger.CreateLoggers();

            PdeConfigSettingMgr.Create(path);
            PdeConfigSettingMgr cfg = PdeConfigSettingMgr.SettingMgr;

            Dictionary<string, string> commonData = new Dictionary<string, string>();
            // The common-data manager gets these two configuration entries by name, each under the
            // same key it was read with.
            commonData["PdePciCapabilitiesMgr"] = cfg.GetCfgSetting("PdePciCapabilitiesMgr");
            commonData["PdePciCapabilitiesMgr2"] = cfg.GetCfgSetting("PdePciCapabilitiesMgr2");
            PdeCommonDataMgr.Create(path, commonData);

            PdeInfoMgr.Create(path, cfg.GetCfgSetting("PdeInfoMgr"));
            settingMgr = new PdeApplicationSettingMgr(path + cfg.GetCfgSetting("PdeApplicationSettingMgr"));
            portCfgMgr = new PdePortConfigMgr(path + cfg.GetCfgSetting("PdePortConfigMgr"));
            docManager = new PdeDocManager(path + cfg.GetCfgSetting("PdeDocManager"));

            // The saved IPAddressList setting; the cast assumes it was stored as a
            // List<IPAddress>.
            List<IPAddress> hosts = (List<IPAddress>)settingMgr.GetObjectByKey(PdeApplicationSettingMgr.ApplicationSettingType.IPAddressList.ToString());
            if (hosts == null)
            {
                // With no saved list, only the local loopback host is searched for devices.
                hosts = new List<IPAddress>();
                hosts.Add(IPAddress.Loopback);
            }
            deviceManager = new PdeDeviceManager(path + cfg.GetCfgSetting("PdeDeviceDbPath"), hosts);
        }

        /// <summary>
        /// Write-only; the message is dropped when there is no factory or Start has not yet created
        /// the device manager.
        /// </summary>
        public static string StatusMessage
        {
            set
            {
                if (factory != null && factory.deviceManager != null)
                    factory.deviceManager.OnStatusChanged("Processing", value);
            }
        }

        /// <summary>
        /// Does nothing when no factory exists; otherwise it stores the settings before the
        /// instance is released.
        /// </summary>
        public static void DestroyMangers()
        {
            if (factory != null)
            {
                factory.settingMgr.Store();
                factory = null;
            }
        }

        public bool IsDisposing
        {
            get { return isDisposing; }
            set { isDisposing = value; }
        }

        /// <summary>
        /// The folder of the application and its data, ending with a separator.
        /// </summary>
        public string Path
        {
            get { return path; }
        }

        /// <summary>
        /// The application settings (IPAddressList: the hosts searched for devices).
        /// </summary>
        public PdeApplicationSettingMgr SettingMgr
        {
            get { return settingMgr; }
        }

        public PdeDeviceManager DeviceManager
        {
            get { return deviceManager; }
        }

        public PdePortConfigMgr PortCfgMgr
        {
            get { return portCfgMgr; }
        }

        public PdeDocManager DocManager
        {
            get { return docManager; }
        }
    }
}
