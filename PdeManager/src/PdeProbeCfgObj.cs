/*
 * Serializable probe configuration objects. The base class holds a name and turns a
 * BitAddressRange into a mask of contiguous set bits. The output object adds a register address,
 * an update-register address, a bit range and named values, and the station object adds an offset
 * index and an update bit range. The module object holds signal-select and port-select addresses
 * and ranges, each with an update counterpart. Every mask property calls GetBaseMask on its first
 * read and caches the result, treating zero as "not yet computed".
 */
using System;
using PdeUtilities;

namespace PdeManager
{
    [Serializable]
    public class PdeProbeBaseObj
    {
        private string name;
        /// <summary>
        /// Entry n-1 has the n lowest bits set, for n from 1 to 4, which covers the partial top
        /// chunk of a mask.
        /// </summary>
        private static readonly uint[] bitmasks = { 0x1, 0x3, 0x7, 0xF };

        #region public
        public PdeProbeBaseObj()
        {
        }

        public string Name
        {
            set { name = value; }
            get { return name; }
        }

        /// <summary>
        /// Sets High-Low+1 bits and shifts them up to Low. For example, Low=3 and High=9 give 7
        /// bits: one full chunk plus a remainder of 3, so 0x7&lt;&lt;4 | 0xF = 0x7F, and
        /// 0x7F&lt;&lt;3 = 0x3F8, which sets bits 3 to 9.
        /// </summary>
        public uint GetBaseMask(BitAddressRange bitRange)
        {
            uint retVal = 0;
            // A width of zero or less (High below Low) leaves the remainder non-positive and runs
            // no loop pass, so the method returns 0.
            int numOfBits = bitRange.High - bitRange.Low + 1;
            int numOfFullChunks = numOfBits / 4;
            int remainder = numOfBits % 4;

            //construct the highest 4 bits for the base mask depending on remainder
            if (remainder > 0)
            {
                uint bitMask = bitmasks[remainder - 1];
                retVal = bitMask << (numOfFullChunks * 4);
            }

            //add all the full chunks
            for (int i = 0; i < numOfFullChunks; i++)
            {
                retVal |= 0xFu << (i * 4);
            }

            return retVal << bitRange.Low;
        }
        #endregion public
    }

    [Serializable]
    public class PdeProbeOutputObj : PdeProbeBaseObj
    {
        private uint register;
        private uint updtregister;
        private BitAddressRange bitRange;
        private PdeNameValuePair[] values;
        private uint baseMask;

        #region public
        public PdeProbeOutputObj()
        {
        }

        public uint Address
        {
            set { register = value; }
            get { return register; }
        }
        public uint UpdateRegAddress
        {
            set { updtregister = value; }
            get { return updtregister; }
        }
        public BitAddressRange BitRange
        {
            set { bitRange = value; }
            get { return bitRange; }
        }
        public PdeNameValuePair[] Values
        {
            set { values = value; }
            get { return values; }
        }
        /// <summary>
        /// The cached mask is not cleared when BitRange is set again, so once a nonzero mask has
        /// been read, later range changes don't change it. A range that yields 0 is recomputed on
        /// every read.
        /// </summary>
        public uint BaseMask
        {
            get
            {
                if (baseMask == 0)
                {
                    baseMask = GetBaseMask(bitRange);
                }
                return baseMask;
            }
        }
        #endregion public
    }

    [Serializable]
    public class PdeProbeStationObj : PdeProbeOutputObj
    {
        private uint offsetIndex;
        private BitAddressRange updateBitRange;
        private uint updtBaseMask;

        #region public
        public PdeProbeStationObj()
        {
        }

        public uint OffsetIndex
        {
            set { offsetIndex = value; }
            get { return offsetIndex; }
        }
        public BitAddressRange UpdateBitRange
        {
            set { updateBitRange = value; }
            get { return updateBitRange; }
        }
        /// <summary>
        /// Cached apart from BaseMask in the same lazy way, so the two ranges never share a mask.
        /// </summary>
        public uint UpdateBaseMask
        {
            get
            {
                if (updtBaseMask == 0)
                {
                    updtBaseMask = GetBaseMask(updateBitRange);
                }
                return updtBaseMask;
            }
        }
        #endregion public
    }

    [Serializable]
    public class PdeProbeModuleObj : PdeProbeBaseObj
    {
        /// <summary>
        /// Each select group has an address and a bit range, and an "update" twin of each, with its
        /// own cached mask.
        /// </summary>
        private uint signalSelAddr;
        private uint updtsignalSelAddr;
        private BitAddressRange signalSelBitRange;
        private BitAddressRange updtSignalSelBitRange;
        private uint signalSelBaseMask;
        private uint updtSignalSelBaseMask;
        private uint portSelAddr;
        private uint updtPortSelAddr;
        private BitAddressRange portSelBitRange;
        private BitAddressRange updtPortSelBitRange;
        private uint portSelBaseMask;
        private uint updtPortSelBaseMask;

        #region public
        public PdeProbeModuleObj()
        {
            signalSelAddr = 0;
            portSelAddr = 0;
        }

        public uint SignalSelAddress
        {
            set { signalSelAddr = value; }
            get { return signalSelAddr; }
        }
        public uint UpdateSignalSelAddress
        {
            set { updtsignalSelAddr = value; }
            get { return updtsignalSelAddr; }
        }
        public BitAddressRange SignalSelBitRange
        {
            set { signalSelBitRange = value; }
            get { return signalSelBitRange; }
        }
        public BitAddressRange UpdateSignalSelBitRange
        {
            set { updtSignalSelBitRange = value; }
            get { return updtSignalSelBitRange; }
        }
        /// <summary>
        /// The four select masks each cache on their own first read and, like BaseMask, don't
        /// follow later range changes.
        /// </summary>
        public uint SignalSelBaseMask
        {
            get
            {
                if (signalSelBaseMask == 0)
                {
                    signalSelBaseMask = GetBaseMask(signalSelBitRange);
                }
                return signalSelBaseMask;
            }
        }
        public uint UpdateSignalSelBaseMask
        {
            get
            {
                if (updtSignalSelBaseMask == 0)
                {
                    updtSignalSelBaseMask = GetBaseMask(updtSignalSelBitRange);
                }
                return updtSignalSelBaseMask;
            }
        }
        public uint PortSelAddress
        {
            set { portSelAddr = value; }
            get { return portSelAddr; }
        }
        public uint UpdatePortSelAddress
        {
            set { updtPortSelAddr = value; }
            get { return updtPortSelAddr; }
        }
        public BitAddressRange PortSelBitRange
        {
            set { portSelBitRange = value; }
            get { return portSelBitRange; }
        }
        public BitAddressRange UpdatePortSelBitRange
        {
            set { updtPortSelBitRange = value; }
            get { return updtPortSelBitRange; }
        }
        public uint PortSelBaseMask
        {
            get
            {
                if (portSelBaseMask == 0)
                {
                    portSelBaseMask = GetBaseMask(portSelBitRange);
                }
                return portSelBaseMask;
            }
        }
        public uint UpdatePortSelBaseMask
        {
            get
            {
                if (updtPortSelBaseMask == 0)
                {
                    updtPortSelBaseMask = GetBaseMask(updtPortSelBitRange);
                }
                return updtPortSelBaseMask;
            }
        }
        #endregion public
    }
}
