// Stands in for the Android platform (Mono.Android) and AndroidX AppCompat: alert dialogs, shown on the phone as Forms alerts are, so that Forms.Answer taps their buttons.
using System;
using System.Threading.Tasks;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Android.App
{
    /// <summary>
    /// Builds no Android dialog: Show hands the title, message and buttons to Forms.Show as a Forms
    /// alert, and the answer calls the positive or negative handler with which -1 or -2.
    /// </summary>
    public class AlertDialog : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            private string _title;
            private string _message;
            private string _positive;
            private string _negative;
            private EventHandler<DialogClickEventArgs> _onPositive;
            private EventHandler<DialogClickEventArgs> _onNegative;

            public Builder(Context context)
            {
            }

            public Builder SetTitle(string title) { _title = title; return this; }

            public Builder SetMessage(string message) { _message = message; return this; }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _positive = text; _onPositive = handler; return this; }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _negative = text; _onNegative = handler; return this; }

            public AlertDialog Show()
            {
                var dialog = new AlertDialog();
                var alert = new AlertArguments(_title, _message, _positive, _negative);
                alert.Result.Task.ContinueWith(answer => (answer.Result ? _onPositive : _onNegative)?.Invoke(dialog, new DialogClickEventArgs(answer.Result ? -1 : -2)),
                    TaskContinuationOptions.ExecuteSynchronously);
                Forms.Show(alert);
                return dialog;
            }
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public class AlertDialog : Android.App.AlertDialog
    {
        public new class Builder : Android.App.AlertDialog.Builder
        {
            public Builder(Context context) : base(context)
            {
            }
        }
    }
}
