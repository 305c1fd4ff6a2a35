using System;

namespace PdeManager
{
    /// <summary>
    /// One port of a port configuration: its number and its link width.
    /// </summary>
    [Serializable]
    public class PdePortConfigObj
    {
        /// <summary>
        /// Both values are kept as given, and the constructor checks no range.
        /// </summary>
        public int PortNum;
        public int Width;

        public PdePortConfigObj(int portNum, int width)
        {
            PortNum = portNum;
            Width = width;
        }
    }
}
