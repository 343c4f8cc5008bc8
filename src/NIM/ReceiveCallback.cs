/*
 * Two EventArgs classes each carry one message object, set in the constructor, so receive events
 * can pass it to handlers.
 */
namespace NIM
{
    public class ReceiveMessageArgs : System.EventArgs
    {
        public ReceiveMessageArgs(NIMIMMessage msg)
        {
            Message = msg;
        }

        /// <summary>
        /// The setter is public, so any handler can replace the message.
        /// </summary>
        public NIMIMMessage Message { get; set; }
    }

    public class NIMReceiveMessageEventArgs : System.EventArgs
    {
        public NIMReceiveMessageEventArgs(NIMReceivedMessage msg)
        {
            Message = msg;
        }
        public NIMReceivedMessage Message { get; set; }
    }
}
