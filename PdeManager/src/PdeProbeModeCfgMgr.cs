/*
 * Loads two BinaryFormatter databases for a device family: a setup map of
 * PdeProbeModeCfgControlObj and an output map of PdeProbeBaseObj. The family, fixed at
 * construction, chooses both file paths, and for Sirius the device id passed to Load also chooses
 * the output file. The paths are relative "Db/" paths, so they depend on the working directory.
 * SetupMap and OutSetupMap stay null until a Load succeeds. An open failure is printed to the
 * console and ends Load without throwing.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using PdeUtilities;
using PdeDeviceLib;

namespace PdeManager
{

    #region PdeProbeMoveCfg

    public class PdeProbeModeCfgMgr
    {
        /// <summary>
        /// Values are typed as the base class, so entries come back as whichever probe subclass was
        /// serialized.
        /// </summary>
        private Dictionary<string, PdeProbeBaseObj> outSetupMap;
        private Dictionary<string, PdeProbeModeCfgControlObj> setupMap;

        PdeDeviceFamily family;
        public PdeProbeModeCfgMgr(PdeDeviceFamily family)
        {
            this.family = family;
        }

        public Dictionary<string, PdeProbeModeCfgControlObj> SetupMap
        {
            get { return setupMap; }
        }

        public Dictionary<string, PdeProbeBaseObj> OutSetupMap
        {
            get { return outSetupMap; }
        }

        public void Load(uint deviceId)
        {
            string outSetupMapFile = "";
            string setupMapFile = "";
            FileStream fs = null;
            BinaryFormatter bf = null;

            // A family not listed here leaves both paths empty; opening "" then throws, and the
            // catch below prints the message and returns.
            switch (family)
            {
                case PdeDeviceFamily.DenebDeviceFamily:
                    outSetupMapFile = "Db/pde_den_probe_cfg.db";
                    setupMapFile = "Db/pde_probe_mode_cfg.db";
                    break;
                case PdeDeviceFamily.SiriusDeviceFamily:
                    setupMapFile = "Db/pde_probe_mode_cfg.db";
                    // Only these three device ids choose a separate output file; every other
                    // Sirius id uses the default Sirius output file.
                    switch(deviceId)
                    {
                        case 0x8609:
                        case 0x8615:
                        case 0x8619:
                            outSetupMapFile = "Db/pde_sirdma_probe_cfg.db";
                            break;
                        default:
                            outSetupMapFile = "Db/pde_sir_probe_cfg.db";
                            break;
                    }
                       
                    break;
                // Cygnus and both Draco families share the same trigger file as their setup map
                // and differ only in the output file.
                case PdeDeviceFamily.CygnusDeviceFamily:
                    setupMapFile = "Db/pde_cyg_trigger_cfg.db";
                    outSetupMapFile = "Db/pde_cyg_probe_cfg.db";
                    break;
                case PdeDeviceFamily.DracoDeviceFamily:
                case PdeDeviceFamily.Draco2DeviceFamily:
                    setupMapFile = "Db/pde_cyg_trigger_cfg.db";
                    outSetupMapFile = "Db/pde_draco_probe_cfg.db";
                    break;
                case PdeDeviceFamily.MiraDeviceFamily:
                    setupMapFile = "Db/pde_probe_mode_cfg.db";
                    outSetupMapFile = "Db/pde_mira_probe_cfg.db";
                    break;
            }

            // If the setup file can't be opened, the method returns before either map is touched,
            // so both keep their earlier values.
            try
            {
                fs = new FileStream(setupMapFile, FileMode.Open);
                bf = new BinaryFormatter();
            }
            catch (Exception e)
            {
                System.Console.WriteLine("The probe mode cfg could not be opened.");
                System.Console.WriteLine(e.Message);
                return;
            }
            setupMap = (Dictionary<string, PdeProbeModeCfgControlObj>)
            bf.Deserialize(fs);
            fs.Close();

            // If this second open fails, setupMap has already been replaced but outSetupMap keeps
            // its old value, and the status message is not set.
            try
            {

                fs = new FileStream(outSetupMapFile, FileMode.Open);
                bf = new BinaryFormatter();
            }
            catch (Exception e)
            {
                System.Console.WriteLine("The probe mode cfg could not be opened.");
                System.Console.WriteLine(e.Message);
                return;
            }
            outSetupMap = (Dictionary<string, PdeProbeBaseObj>)
                        bf.Deserialize(fs);
            fs.Close();
            // The status message is set only after both maps have loaded.
            PdeMgrFactory.StatusMessage = "[Done.]\n";

        }
    }
    #endregion
}
