/*
 * Message and success flag reported from a connect action.
 */
namespace completeConnect.Internal.Common
{
    public class ConnectActionInfo
    {
        public string Message;
        public bool Success;
    }
}
