/*
 * Pairs a port number with a PELLATRA_BRITETOR_PORT_PERF_STATS holding input and output link
 * utilization, payload size, payload byte rate, total bytes and byte rate. One constructor copies
 * those ten values from an existing stats object and the other zeroes them. The double properties
 * then read and write the fields, and GetPdeBritetorPortPerfStats returns the stats object.
 */
using TorraZo;

namespace PdeDeviceLib
{
    public class PdePortPerfStatistics
    {
        /// <summary>
        /// Statistics store; the port number is kept outside it, in port.
        /// </summary>
        private PELLATRA_BRITETOR_PORT_PERF_STATS stat;
        /// <summary>
        /// Set by both constructors; PortNumber only reads it, though as a public field it can
        /// still be assigned directly.
        /// </summary>
        public uint port;

        /// <summary>
        /// Copies the five input and five output values one by one into a new stats object instead
        /// of holding on to s.
        /// </summary>
        public PdePortPerfStatistics(uint port, PELLATRA_BRITETOR_PORT_PERF_STATS s)
        {
            stat = new PELLATRA_BRITETOR_PORT_PERF_STATS();

            this.port = port;
            stat.inputLinkUtilization = s.inputLinkUtilization;
            stat.inputPayloadByteRate = s.inputPayloadByteRate;
            stat.inputPayLoadSize = s.inputPayLoadSize;
            stat.inputTotalBytes = s.inputTotalBytes;
            stat.inputByteRate = s.inputByteRate;

            stat.outputLinkUtilization = s.outputLinkUtilization;
            stat.outputPayloadByteRate = s.outputPayloadByteRate;
            stat.outputPayLoadSize = s.outputPayLoadSize;
            stat.outputTotalBytes = s.outputTotalBytes;
            stat.outputByteRate = s.outputByteRate;
        }

        /// <summary>
        /// Zeroes all ten statistics, giving a blank entry for port that callers fill through the
        /// setters.
        /// </summary>
        public PdePortPerfStatistics(uint port)
        {
            stat = new PELLATRA_BRITETOR_PORT_PERF_STATS();
            this.port = port;
            stat.inputLinkUtilization = 0;
            stat.inputPayloadByteRate = 0;
            stat.inputPayLoadSize = 0;
            stat.inputTotalBytes = 0;
            stat.inputByteRate = 0;

            stat.outputLinkUtilization = 0;
            stat.outputPayloadByteRate = 0;
            stat.outputPayLoadSize = 0;
            stat.outputTotalBytes = 0;
            stat.outputByteRate = 0;
        }

        /// <summary>
        /// Returns the stats object the setters write to; the port number is not part of it, so
        /// read PortNumber alongside.
        /// </summary>
        public PELLATRA_BRITETOR_PORT_PERF_STATS GetPdeBritetorPortPerfStats()
        {
            return stat;
        }

        public uint PortNumber
        {
            get { return port; }
        }

        /// <summary>
        /// Each statistic is a double with no range or sign check on set.
        /// </summary>
        public double InputLinkUtilization
        {
            get { return stat.inputLinkUtilization; }
            set { stat.inputLinkUtilization = value; }
        }

        public double InputPayLoadSize
        {
            get { return stat.inputPayLoadSize; }
            set { stat.inputPayLoadSize = value; }
        }

        public double InputPayloadByteRate
        {
            get { return stat.inputPayloadByteRate; }
            set { stat.inputPayloadByteRate = value; }
        }

        public double InputTotalBytes
        {
            get { return stat.inputTotalBytes; }
            set { stat.inputTotalBytes = value; }
        }

        public double InputByteRate
        {
            get { return stat.inputByteRate; }
            set { stat.inputByteRate = value; }
        }

        public double OutputLinkUtilization
        {
            get { return stat.outputLinkUtilization; }
            set { stat.outputLinkUtilization = value; }
        }

        public double OutputPayLoadSize
        {
            get { return stat.outputPayLoadSize; }
            set { stat.outputPayLoadSize = value; }
        }

        public double OutputPayloadByteRate
        {
            get { return stat.outputPayloadByteRate; }
            set { stat.outputPayloadByteRate = value; }
        }

        public double OutputTotalBytes
        {
            get { return stat.outputTotalBytes; }
            set { stat.outputTotalBytes = value; }
        }

        public double OutputByteRate
        {
            get { return stat.outputByteRate; }
            set { stat.outputByteRate = value; }
        }
    }
}
