/*
 * Supplies readers and EEPROM writers for device files. PdeProbeModeConfigReader loads a file
 * holding a serialized string-keyed dictionary, and its nested binder limits which types the
 * BinaryFormatter may create while reading it. The factory maps a key's or proxy's device family
 * to a concrete reader or writer, and throws PdeUnknownDeviceException for families it does not
 * list. The probe-mode reader keeps its file stream open from OpenDevice until CloseDevice, so
 * CloseDevice is meant to follow a successful OpenDevice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using PdeUtilities;

namespace PdeDeviceLib
{
    public class PdeProbeModeConfigReader : IDeviceReader
    {
        /// <summary>
        /// Empty until OpenDevice, which replaces it wholesale with the deserialized dictionary
        /// rather than merging into it.
        /// </summary>
        private Dictionary<string, object> data = new Dictionary<string, object>();
        public Dictionary<string, object> Data { get { return data; } }

        /// <summary>
        /// Null until OpenDevice opens it; CloseDevice closes it.
        /// </summary>
        private FileStream fs;
        private System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binFormatter;
        private string fileName;

        public PdeProbeModeConfigReader(string fileName)
        {
            this.fileName = fileName;
            this.fs = null;
        }

        public string GetDeviceFileName()
        {
            return fileName;
        }

        /// <summary>
        /// The probe-mode file carries no register list, so this getter returns null, as do
        /// GetEepromHeader, GetCrsToEepromAddrMap and GetDeviceKey; callers get the file's contents
        /// only through Data.
        /// </summary>
        public List<PdeDevRegister> GetPdeDevRegisterList()
        {
            return null;
        }

        public byte[] GetEepromHeader()
        {
            return null;
        }

        public List<PdeCsrEepromAddrPair> GetCrsToEepromAddrMap()
        {
            return null;
        }

        public PdeDeviceAccessStatus OpenDevice(ref PdeDevice dev)
        {
            PdeDeviceAccessStatus rc = PdeDeviceAccessStatus.INVALID;

            // FileMode.Open needs an existing file; a missing file or a bad stream throws rather
            // than yielding a status, so whenever this method returns, the result is SUCESS.
            fs = new FileStream(fileName, FileMode.Open);
            binFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // The binder is set before Deserialize so that every type name in the stream passes
            // through BindToType.
            binFormatter.Binder = new ProbeModeConfigBinder();
            // The cast throws InvalidCastException if the stream's root object is not a
            // Dictionary<string, object>.
            data = (Dictionary<string, object>)binFormatter.Deserialize(fs);
            rc = PdeDeviceAccessStatus.SUCESS;

            return rc;
        }

        public PdeDeviceAccessStatus CloseDevice()
        {
            this.fs.Close();
            return PdeDeviceAccessStatus.SUCESS;
        }

        public PdeDeviceKey GetDeviceKey()
        {
            return null;
        }

        internal sealed class ProbeModeConfigBinder : SerializationBinder
        {
            /// <summary>
            /// With throwOnError false, an unresolvable name gives null, which is rejected like a
            /// disallowed type; either case aborts the whole Deserialize call.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type t = Type.GetType(typeName + ", " + assemblyName, false);
                if (t == null || !IsAllowed(t))
                    throw new SerializationException("Type not permitted in a device file: " + typeName);
                return t;
            }

            private static bool IsAllowed(Type t)
            {
                // Arrays are judged by their element type, so string[] and int[][] pass by
                // recursion.
                if (t.IsArray)
                    return IsAllowed(t.GetElementType());
                // Generic types must come from System.Collections.Generic in the core library or
                // in SortedDictionary's assembly, and each type argument must pass too. For
                // example, Dictionary<string, object> passes because string and object do, but
                // List<Uri> fails on Uri.
                if (t.IsGenericType)
                {
                    if (t.Namespace != "System.Collections.Generic" ||
                        (t.Assembly != typeof(object).Assembly && t.Assembly != typeof(SortedDictionary<,>).Assembly))
                        return false;
                    foreach (Type a in t.GetGenericArguments())
                        if (!IsAllowed(a))
                            return false;
                    return true;
                }
                // Non-generic leaf types pass if they are primitives, enums, one of the listed
                // framework types, or are defined in this library, in PdeCommons' assembly or in
                // TorraZo.BRITETOR_DEVICE_KEY's assembly.
                return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(object) ||
                    t == typeof(decimal) || t == typeof(DateTime) || t == typeof(TimeSpan) || t == typeof(Guid) || t == typeof(ArrayList) ||
                    t.Assembly == typeof(PdeProbeModeConfigReader).Assembly || t.Assembly == typeof(PdeCommons).Assembly ||
                    t.Assembly == typeof(TorraZo.BRITETOR_DEVICE_KEY).Assembly;
            }
        }
    }

    public class PdeIDeviceAccessFactory
    {
        /// <summary>
        /// key must be non-null. Only Deneb and Sirius pass ntPort on to the reader; the other
        /// Altair-style families ignore it.
        /// </summary>
        public static IDeviceReader GetBinDeviceReader(string fileName, PdeDeviceKey key, int ntPort)
        {
            IDeviceReader rdr = null;

            switch (key.DeviceFamily)
            {
                case PdeDeviceFamily.AltairDeviceFamily:
                case PdeDeviceFamily.AltairXLDeviceFamily:
                case PdeDeviceFamily.CygnusDeviceFamily:
                case PdeDeviceFamily.DracoDeviceFamily:
                case PdeDeviceFamily.MiraDeviceFamily:
                case PdeDeviceFamily.Draco2DeviceFamily:
                    {
                        rdr = new PdeAltairEepromBinImageReader(fileName);
                        break;
                    }
                case PdeDeviceFamily.DenebDeviceFamily:
                case PdeDeviceFamily.SiriusDeviceFamily:
                    {
                        rdr = new PdeAltairEepromBinImageReader(fileName, ntPort);
                        break;
                    }
                case PdeDeviceFamily.SlcBridgeDeviceFamily:
                    {
                        rdr = new Pde8111EepromBinImageReader(fileName);
                        break;
                    }
                case PdeDeviceFamily.VegaDeviceFamily:
                case PdeDeviceFamily.VegaLiteDeviceFamily:
                case PdeDeviceFamily.PbridgeDeviceFamily:
                    {
                        rdr = new PdeEepromBinImageReader(fileName);
                        break;
                    }
                default:
                    // The device id is shown in uppercase hex, so 33060 appears as 8124.
                    throw new PdeUnknownDeviceException("Device Type " + key.PciDeviceId.ToString("X") + "does not support variable EEPROM addressing.");
            }

            return rdr;
        }

        /// <summary>
        /// The grouping differs from the reader factory: the SLC bridge shares Pde8111EepromWriter
        /// with all the Altair-style families, including Deneb and Sirius, which take no port here.
        /// </summary>
        public static IDeviceWriter GetEepromBinDeviceWriter(PdeDeviceProxy devProxy)
        {
            IDeviceWriter wtr = null;

            switch (devProxy.Key.DeviceFamily)
            {
                case PdeDeviceFamily.SlcBridgeDeviceFamily:
                case PdeDeviceFamily.AltairDeviceFamily:
                case PdeDeviceFamily.AltairXLDeviceFamily:
                case PdeDeviceFamily.DenebDeviceFamily:
                case PdeDeviceFamily.SiriusDeviceFamily:
                case PdeDeviceFamily.CygnusDeviceFamily:
                case PdeDeviceFamily.DracoDeviceFamily:
                case PdeDeviceFamily.MiraDeviceFamily:
                case PdeDeviceFamily.Draco2DeviceFamily:
                    {
                        wtr = new Pde8111EepromWriter(devProxy);
                        break;
                    }
                case PdeDeviceFamily.VegaDeviceFamily:
                case PdeDeviceFamily.VegaLiteDeviceFamily:
                case PdeDeviceFamily.PbridgeDeviceFamily:
                    {
                        wtr = new PdeEepromWriter(devProxy);
                        break;
                    }
                default:
                    throw new PdeUnknownDeviceException("Device Type " + devProxy.Key.PciDeviceId.ToString("X") + "does not support variable EEPROM addressing.");
            }

            return wtr;
        }
    }
}
