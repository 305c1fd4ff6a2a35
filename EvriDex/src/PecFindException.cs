/*
 * An exception for find operations that carries an ErrorCode. The message-only constructor leaves
 * the code at UNKNOWN_ERROR, the field's initial value.
 */
using PdeUtilities;

namespace EvriDex
{
    public class PecFindException : PdeUtilities.PdeException
    {
        public enum ErrorCode:int
        {
            END_OF_FIND,
            ADDRESS_NOT_FOUND,
            UNKNOWN_ERROR
        }

        ErrorCode error = ErrorCode.UNKNOWN_ERROR;

        public ErrorCode FindErrorCode
        {
            get { return error; }
        }

        public PecFindException(string msg, ErrorCode errorcode)
            : base(msg)
        {
            error = errorcode;
        }

        public PecFindException(string msg)
            : base(msg)
        {

        }

    }
}
