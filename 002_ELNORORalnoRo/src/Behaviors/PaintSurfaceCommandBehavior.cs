/*
 * Forwards a SkiaSharp canvas's paint events to a bindable ICommand, so a view model can do the
 * drawing. Attaching subscribes to the canvas's context-change and paint events, and detaching
 * removes both. On each context change the behavior copies the canvas's binding context, so
 * bindings on the behavior resolve against it. Each paint wraps the Skia arguments and the sender
 * in a SurfaceEventArgsWithParameter and passes that to the command.
 */
using System;
using System.Windows.Input;
using ELNORO.RalnoRo.Controls;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.Behaviors
{
    public class PaintSurfaceCommandBehavior: Behavior<BindableSkCanvasView>
    {
        public static readonly BindableProperty CommandParameterProperty
            = BindableProperty.Create(nameof(CommandParameter),
                                      typeof(object),
                                      typeof(PaintSurfaceCommandBehavior));

        public static readonly BindableProperty CommandProperty 
            = BindableProperty.Create(nameof(Command),
                                      typeof(ICommand),
                                      typeof(PaintSurfaceCommandBehavior));
                
        public object CommandParameter
        { 
            get => GetValue(CommandParameterProperty); 
            set
            {
                // When the value is unchanged, the equality check skips both SetValue and the
                // extra change notification.
                if (Equals(CommandParameter, value)) 
                    return;
                
                SetValue(CommandParameterProperty, value);
                OnPropertyChanged();
            }
        }

        public ICommand Command {
            get => (ICommand) GetValue(CommandProperty); 
            set
            {
                if (Equals(Command, value)) 
                    return;
                SetValue(CommandProperty, value);
                OnPropertyChanged();
            }
        }

        protected override void OnAttachedTo(BindableSkCanvasView bindable) {
            base.OnAttachedTo(bindable);

            bindable.BindingContextChanged += OnBindingContextChanged;
            bindable.PaintSurface += OnPaintSurface;
        }

        protected override void OnDetachingFrom(BindableSkCanvasView bindable) {
            base.OnDetachingFrom(bindable);

            bindable.BindingContextChanged -= OnBindingContextChanged;
            bindable.PaintSurface -= OnPaintSurface;
        }

        void OnBindingContextChanged(object sender, EventArgs e) {
            // The sender is the canvas this behavior was attached to, because this handler is only
            // subscribed in OnAttachedTo, so the cast holds.
            BindingContext = ((BindableObject)sender).BindingContext;
        }

        void OnPaintSurface(object sender, SKPaintSurfaceEventArgs e) {
            // CanExecute and Execute both get the wrapper. Nothing is drawn when Command is null
            // or refuses.
            var args = new SurfaceEventArgsWithParameter
            {
                EventArgs = e,
                Sender = sender
            };
            if (Command?.CanExecute(args) == true) {
                Command.Execute(args);
            }
        }
    }
    
    /// <summary>
    /// Bundles the paint arguments with the canvas that raised them, so that a command's CanExecute
    /// and Execute, which take a single parameter, receive both.
    /// </summary>
    public class SurfaceEventArgsWithParameter
    {
        public SKPaintSurfaceEventArgs EventArgs { get; set; }
        public Object Sender { get; set; } 

    }
}
