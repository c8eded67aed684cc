// Stands in for MR.Gestures' event arguments: the view that was pressed or released.
using System;

namespace MR.Gestures
{
    public class BaseGestureEventArgs : EventArgs
    {
        public BaseGestureEventArgs(object sender) => Sender = sender;

        public object Sender { get; }
    }

    public class DownUpEventArgs : BaseGestureEventArgs
    {
        public DownUpEventArgs(object sender) : base(sender)
        {
        }
    }
}
