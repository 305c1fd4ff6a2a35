/*
 * Declares the data shapes for device identification and per-port traffic figures: an enum of
 * device identifiers, a serializable struct of raw per-port counters, and a serializable struct of
 * double-valued statistics split into matching input and output halves.
 */
using System;


namespace TorraZo
{
    /// <summary>
    /// Members have no explicit values, so each takes its position: DEVICE_8111_ID is 0 and
    /// DEVICE_UNSUPPORTED is 14, and inserting a member shifts every later value.
    /// </summary>
    public enum DEVICEID_TYPE
    {

        DEVICE_8111_ID,
        DEVICE_8114_ID,
        DEVICE_8508_ID,
        DEVICE_8516_ID,
        DEVICE_8517_ID,
        DEVICE_8518_ID,
        DEVICE_8532_ID,
        DEVICE_8524_ID,
        DEVICE_8508NT_ID,
        DEVICE_8516NT_ID,
        DEVICE_8517NT_ID,
        DEVICE_8518NT_ID,
        DEVICE_8524NT_ID,
        DEVICE_8532NT_ID,
        DEVICE_UNSUPPORTED
    }

    [Serializable]
    public struct PELLATRA_BRITETOR_PERFORMANCE_OBJ
    {
        public Byte portNumber;
        public Byte linkWidth;
        public Byte generation;
        /// <summary>
        /// Each count is an unsigned 32-bit field, so it holds 0 to 4294967295.
        /// </summary>
        public UInt32 ticIngressTlpPostedHeader;

        public UInt32 ticIngressTlpPostedDW;
        public UInt32 ticIngressTlpNonpostedDW;
        public UInt32 ticIngressTlpCompletionHeader;
        public UInt32 ticIngressTlpCompletionDW;

        public UInt32 tecEgressTlpPostedHeader;
        public UInt32 tecEgressTlpPostedDW;
        public UInt32 tecEgressTlpNonpostedDW;
        public UInt32 tecEgressTlpCompletionHeader;

        public UInt32 tecEgressTlpCompletionDW;
        public UInt32 dllpIngress;
        public UInt32 dllpEgress;
        public UInt32 phyIngress;

        public UInt32 phyEgress;
    };



    [Serializable]
    public struct PELLATRA_BRITETOR_PORT_PERF_STATS
    {
        /// <summary>
        /// The five input fields and five output fields use mirrored names, so a change to one side
        /// should be matched on the other.
        /// </summary>
        public double inputLinkUtilization;
        public double inputPayLoadSize;
        public double inputPayloadByteRate;
        public double inputTotalBytes;
        public double inputByteRate;
        public double outputLinkUtilization;
        public double outputPayLoadSize;
        public double outputPayloadByteRate;
        public double outputTotalBytes;
        public double outputByteRate;
    }





}
