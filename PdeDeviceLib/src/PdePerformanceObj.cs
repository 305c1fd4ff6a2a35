/*
 * Holds one set of performance counter values inside a single PELLATRA_BRITETOR_PERFORMANCE_OBJ:
 * port number, link width, generation, and ingress, egress, data link and physical layer counts.
 * One constructor fills that object from a given one and the other fills it with zeros. Each
 * property then reads and writes one field of it. GetPdeBritetorPerformanceObj hands the object
 * back, so values set through the properties are the ones it carries.
 */
using TorraZo;

namespace PdeDeviceLib
{
    /// <summary>
    /// For user to set up a user define performance counter object
    /// </summary>
    public class PdePerformanceObj
    {
        /// <summary>
        /// Backing store for every property below; only the constructors assign it, and nothing
        /// replaces it afterwards.
        /// </summary>
        PELLATRA_BRITETOR_PERFORMANCE_OBJ perfObj;

        /// <summary>
        /// Builds a fresh object and copies the listed fields from obj one at a time rather than
        /// keeping obj itself. A field of PELLATRA_BRITETOR_PERFORMANCE_OBJ that is not listed here
        /// keeps whatever a new instance starts with.
        /// </summary>
        public PdePerformanceObj(PELLATRA_BRITETOR_PERFORMANCE_OBJ obj)
        {
            perfObj = new PELLATRA_BRITETOR_PERFORMANCE_OBJ();

            perfObj.portNumber = obj.portNumber;
            perfObj.linkWidth = obj.linkWidth;
            perfObj.generation = obj.generation;
            // The ingress group copies posted, non-posted and completion counts, but non-posted
            // has only a DW count and no header count; the egress group below follows the same
            // pattern.
            perfObj.ticIngressTlpCompletionDW = obj.ticIngressTlpCompletionDW;
            perfObj.ticIngressTlpCompletionHeader = obj.ticIngressTlpCompletionHeader;
            perfObj.ticIngressTlpNonpostedDW = obj.ticIngressTlpNonpostedDW;
            perfObj.ticIngressTlpPostedDW = obj.ticIngressTlpPostedDW;
            perfObj.ticIngressTlpPostedHeader = obj.ticIngressTlpPostedHeader;

            // Transmit Egress.
            perfObj.tecEgressTlpCompletionDW = obj.tecEgressTlpCompletionDW;
            perfObj.tecEgressTlpCompletionHeader = obj.tecEgressTlpCompletionHeader;
            perfObj.tecEgressTlpNonpostedDW = obj.tecEgressTlpNonpostedDW;
            perfObj.tecEgressTlpPostedDW = obj.tecEgressTlpPostedDW;
            perfObj.tecEgressTlpPostedHeader = obj.tecEgressTlpPostedHeader;

            // Datalink Layer.
            perfObj.dllpEgress = obj.dllpEgress;
            perfObj.dllpIngress = obj.dllpIngress;

            // Physical Layer.
            perfObj.phyEgress = obj.phyEgress;
            perfObj.phyIngress = obj.phyIngress;

        }
        /// <summary>
        /// Starts every listed counter, plus port number, link width and generation, at zero, so a
        /// new object can be filled through the setters before it is taken with
        /// GetPdeBritetorPerformanceObj.
        /// </summary>
        public PdePerformanceObj()
        {
            perfObj = new PELLATRA_BRITETOR_PERFORMANCE_OBJ();

            perfObj.portNumber = 0;
            perfObj.linkWidth = 0;
            perfObj.generation = 0;
            perfObj.ticIngressTlpCompletionDW = 0;
            perfObj.ticIngressTlpCompletionHeader = 0;
            perfObj.ticIngressTlpNonpostedDW = 0;
            perfObj.ticIngressTlpPostedDW = 0;
            perfObj.ticIngressTlpPostedHeader = 0;

            // Transmit Egress.
            perfObj.tecEgressTlpCompletionDW = 0;
            perfObj.tecEgressTlpCompletionHeader = 0;
            perfObj.tecEgressTlpNonpostedDW = 0;
            perfObj.tecEgressTlpPostedDW = 0;
            perfObj.tecEgressTlpPostedHeader = 0;


            // Datalink Layer.
            perfObj.dllpEgress = 0;
            perfObj.dllpIngress = 0;

            // Physical Layer.
            perfObj.phyEgress = 0;
            perfObj.phyIngress = 0;

        }

        /// <summary>
        /// Returns the backing object that the setters write to, so call this after setting values,
        /// not before, to get them.
        /// </summary>
        public PELLATRA_BRITETOR_PERFORMANCE_OBJ GetPdeBritetorPerformanceObj()
        {
            return perfObj;
        }

        /// <summary>
        /// Port number, link width and generation are byte-sized, while the counters below are
        /// uint. Each property maps to exactly one field with no range check, so a setter stores
        /// any value of its type.
        /// </summary>
        public byte PortNumber
        {
            get { return perfObj.portNumber; }
            set { perfObj.portNumber = value; } 
        }

        public byte LinkWidth
        {
            get { return perfObj.linkWidth; }
            set { perfObj.linkWidth = value; }
        }

        public byte Generation
        {
            get { return perfObj.generation; }
            set { perfObj.generation = value; }
        }

        /// <summary>
        /// Ingress TLP counters, each passing straight through to its matching field.
        /// </summary>
        public uint TicIngressTlpPostedHeader
        {
            get { return perfObj.ticIngressTlpPostedHeader; }
            set { perfObj.ticIngressTlpPostedHeader = value; }
        }

        public uint TicIngressTlpPostedDW
        {
            get { return perfObj.ticIngressTlpPostedDW; }
            set { perfObj.ticIngressTlpPostedDW = value; }
        }

        public uint TicIngressTlpNonpostedDW
        {
            get { return perfObj.ticIngressTlpNonpostedDW; }
            set { perfObj.ticIngressTlpNonpostedDW = value; }
        }

        public uint TicIngressTlpCompletionHeader
        {
            get { return perfObj.ticIngressTlpCompletionHeader; }
            set { perfObj.ticIngressTlpCompletionHeader = value; }
        }

        public uint TicIngressTlpCompletionDW
        {
            get { return perfObj.ticIngressTlpCompletionDW; }
            set { perfObj.ticIngressTlpCompletionDW = value; }
        }

        /// <summary>
        /// Egress TLP counters, laid out the same way as the ingress group.
        /// </summary>
        public uint TecEgressTlpPostedHeader
        {
            get { return perfObj.tecEgressTlpPostedHeader; }
            set { perfObj.tecEgressTlpPostedHeader = value; }
        }

        public uint TecEgressTlpPostedDW
        {
            get { return perfObj.tecEgressTlpPostedDW; }
            set { perfObj.tecEgressTlpPostedDW = value; }
        }

        public uint TecEgressTlpNonpostedDW
        {
            get { return perfObj.tecEgressTlpNonpostedDW; }
            set { perfObj.tecEgressTlpNonpostedDW = value; }
        }

        public uint TecEgressTlpCompletionHeader
        {
            get { return perfObj.tecEgressTlpCompletionHeader; }
            set { perfObj.tecEgressTlpCompletionHeader = value; }
        }

        public uint TecEgressTlpCompletionDW
        {
            get { return perfObj.tecEgressTlpCompletionDW; }
            set { perfObj.tecEgressTlpCompletionDW = value; }
        }

        /// <summary>
        /// Data link and physical layer counts, ingress and egress, stored like the TLP counters
        /// above.
        /// </summary>
        public uint DllpIngress
        {
            get { return perfObj.dllpIngress; }
            set { perfObj.dllpIngress = value; }
        }

        public uint DllpEgress
        {
            get { return perfObj.dllpEgress; }
            set { perfObj.dllpEgress = value; }
        }

        public uint PhyIngress
        {
            get { return perfObj.phyIngress; }
            set { perfObj.phyIngress = value; }
        }

        public uint PhyEgress
        {
            get { return perfObj.phyEgress; }
            set { perfObj.phyEgress = value; }
        }


    }
}
