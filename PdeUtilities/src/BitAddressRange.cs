/*
 * A serializable value type holding two byte fields, High and Low.
 */
using System;


namespace PdeUtilities
{
    [Serializable]
    public struct BitAddressRange
    {
        public byte High;
        public byte Low;
    }
}
