/*
 * Walks an array of register numbers one at a time through MoveNext, Current and ResetWalk. It
 * looks each register up through device as it is reached and reports progress through PercentDone.
 */
using TorraZo;

namespace PdeDeviceLib
{
    /// <summary>
    /// Device Register with exposed the list to be used inside the
    /// collection enumrator
    /// </summary>
    public class PdeRegisterListWalker : PdeDevRegiseterWalker
    {

        private uint[] registerList;
        private int regIndex;
        private bool walkOver;
        private int lastIndex;

        protected int percentDone;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="regList">Register numbers to iterate</param>
        public PdeRegisterListWalker(uint[] regList)
        {
            registerList = regList;
            // Current dereferences device, so device must hold a value before Current is read.
            device = null;
            ResetWalk();
        }

        public override uint[] RegisterList
        {
            get
            {
                return registerList;
            }

            set
            {
                registerList = value;
                // Resets so lastIndex follows the new array and the walk restarts.
                ResetWalk();
            }
        }

        public override void RefreshRegisters()
        {
        }

        /// <summary>
        /// With three registers, calls return true at regIndex 0, 1 and 2. The fourth call finds 3
        /// not below 3, sets walkOver, puts regIndex back to 0 and returns false. A null or empty
        /// list returns false on the first call.
        /// </summary>
        public override bool MoveNext()
        {
            bool retVal = false;
            regIndex++;
            if (regIndex < lastIndex)
            {
                retVal = true;
            }
            else
            {
                walkOver = true;
                regIndex = 0;
            }
            return retVal;
        }

        public override void ResetWalk()
        {
            // Minus one so the first MoveNext lands on index 0; read Current only after that call.
            regIndex = -1;
            lastIndex = registerList != null ? registerList.Length : 0;
            percentDone = 0;
            walkOver = false;
        }

        public override PdeDevRegister Current
        {
            get
            {
                if (!walkOver)
                {
                    return device.Device.GetRegister(registerList[regIndex]);
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// How done ..
        /// </summary>
        public override int PercentDone
        {
            get
            {
                if (registerList == null || registerList.Length == 0)
                {
                    percentDone = 0;
                    return percentDone;
                }
                // Integer division: with three registers, index 0 gives 33 and index 2 gives 100.
                percentDone = (regIndex + 1) * 100 / registerList.Length;
                return percentDone;
            }
        }
    }
}
