using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.Behaviors
{
    /// <summary>
    /// Runs Command whenever the view raises the event named by EventName, passing the event
    /// arguments as the command parameter.
    /// </summary>
    public class EventToCommandBehavior : BehaviorBase<View>
    {
        public static readonly BindableProperty CommandProperty
            = BindableProperty.Create(nameof(Command),
                                      typeof(ICommand),
                                      typeof(EventToCommandBehavior));

        private EventInfo _eventInfo;
        private Delegate _handler;

        public string EventName { get; set; }

        public ICommand Command
        {
            get => (ICommand) GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);

            // Every event handler type of Forms takes (object, EventArgs subclass), so one handler
            // method serves all of them.
            _eventInfo = bindable.GetType().GetRuntimeEvent(EventName);
            _handler = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)).CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            _eventInfo.RemoveEventHandler(bindable, _handler);
            base.OnDetachingFrom(bindable);
        }

        private void OnEvent(object sender, EventArgs e)
        {
            if (Command?.CanExecute(e) == true)
                Command.Execute(e);
        }
    }
}
