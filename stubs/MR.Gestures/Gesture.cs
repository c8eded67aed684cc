// Stands in for the touch handling that MR.Gestures' views share: a tap is a press (Down), a release (Up) and then the tap itself.
using System;
using System.Windows.Input;

namespace MR.Gestures
{
    internal static class Gesture
    {
        internal static void Tap(object sender, EventHandler<DownUpEventArgs> down, EventHandler<DownUpEventArgs> up,
            ICommand downCommand, ICommand upCommand, ICommand tappedCommand, object tappedCommandParameter)
        {
            var args = new DownUpEventArgs(sender);
            down?.Invoke(sender, args);
            Execute(downCommand, args);
            args = new DownUpEventArgs(sender);
            up?.Invoke(sender, args);
            Execute(upCommand, args);
            Execute(tappedCommand, tappedCommandParameter);
        }

        static void Execute(ICommand command, object parameter)
        {
            if (command != null && command.CanExecute(parameter))
                command.Execute(parameter);
        }
    }
}
