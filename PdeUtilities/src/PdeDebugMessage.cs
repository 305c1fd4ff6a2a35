/*
 * Wraps a message and formats it for debug output as the current timestamp, the DEBUG level name
 * and the text.
 */
namespace PdeUtilities
{
    public class PdeDebugMessage : PdeMessageBase
    {
        public PdeDebugMessage(string message)
            : base(message)
        {
        }

        public string FormattedMessage
        {
            get 
            {
                return PdeLoggerCommons.GetTime() + ": " + PdeLoggerCommons.DebugLevel.DEBUG.ToString() + ">> " + message;
            }
        }
    }
}
