/*
 * Keeps one operator instance per device and operator type, creating it on first request and
 * handing back the same object on every later request. Operators reach one another through
 * GetExistingOperation: the ID operators read the current upstream or NT port through the port
 * operators, so those must already have been created with CreateDeviceOperator for the same
 * device. The map is static, so every caller in the process shares the same instances and the Port
 * value each one carries.
 */
using System;
using System.Collections.Generic;
using PdeDeviceLib;

namespace EvriDex
{
    public class PecDevcieOperatorFactory
    {
        /// <summary>
        /// The outer key is the device key's FullName and the inner key is the operator type, so
        /// two keys with the same FullName share one set of operators.
        /// </summary>
        private static Dictionary<string, Dictionary<PecOperatorType, PecDeviceOperator>> deviceToOperatorMap =
            new Dictionary<string, Dictionary<PecOperatorType, PecDeviceOperator>> ();

        /// <summary>
        /// Looks the pair up without creating anything and returns null when either level is
        /// missing. A caller that uses the result directly then fails with a NullReferenceException
        /// if the operator was never created.
        /// </summary>
        public static PecDeviceOperator GetExistingOperation(PecOperatorType operationType, PdeDeviceKey key)
        {
            PecDeviceOperator result = null;
            if (deviceToOperatorMap.ContainsKey(key.FullName) &&
                deviceToOperatorMap[key.FullName].ContainsKey(operationType))
            {
                result = deviceToOperatorMap[key.FullName][operationType];
            }
            return result;

        }

        public static PecDeviceOperator CreateDeviceOperator(PecOperatorType operationType, PdeDeviceKey key)
        {
            PecDeviceOperator result = null;

            // The inner map is added before the lookup so the store at the end always has a
            // dictionary to write into.
            if ( ! deviceToOperatorMap.ContainsKey (key.FullName)  )
            {
                deviceToOperatorMap[key.FullName] = new Dictionary<PecOperatorType, PecDeviceOperator>();
            }

            if ( deviceToOperatorMap[key.FullName].ContainsKey (operationType) )
            {
                result = deviceToOperatorMap[key.FullName][operationType];
            }
            else
            {
                switch (operationType)
                {
                    case PecOperatorType.SetDeviceMode:
                        result = new PecSetDeviceModeOperator(operationType);
                        break;
                    case PecOperatorType.SetDeviceSerialNumber:
                        result = new PecSetDeviceSerialNumberOperator(operationType);
                        break;
                    case PecOperatorType.SetDeviceUpstreamId:
                        result = new PecSetDeviceUpstreamIdOperator(operationType);
                        break;
                    case PecOperatorType.SetDeviceDownstreamId:
                        result = new PecSetDeviceDownstreamIdOperator(operationType);
                        break;
                    case PecOperatorType.SetDeviceNtId:
                        result = new PecSetDeviceNtIdOperator(operationType);
                        break;
                    case PecOperatorType.SetDeviceImplementedSlots:
                        result = new PecSetDeviceImplementedSlotsOperator(operationType);
                        break;
                    case PecOperatorType.SetDeviceUpstreamPort:
                        result = new PecSetDeviceUpstreamPortOperator(operationType);
                        break;
                    case PecOperatorType.SetDeviceNtPort:
                        result = new PecSetDeviceNtPortOperator(operationType);
                        break;
                    case PecOperatorType.SetDeviceStation0Cfg:
                        result = new PecSetDeviceStation0CfgOperator(operationType);
                        break;
                    case PecOperatorType.SetDeviceStation1Cfg:
                        result = new PecSetDeviceStation1CfgOperator(operationType);
                        break;
                    default:
                        // Any other operator type throws before anything is stored, leaving only
                        // the empty inner map behind.
                        throw new Exception("Operator factory unable to create operator for type.");
                }
                deviceToOperatorMap[key.FullName][operationType] = result;
            }
            return result;
        }

    }
}
