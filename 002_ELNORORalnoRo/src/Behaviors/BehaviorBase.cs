/*
 * Keeps the behavior's binding context in step with the control it is attached to, so bindings
 * declared on the behavior resolve against the same view model. AssociatedObject is set on attach
 * and cleared on detach.
 */
using System;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.Behaviors
{
    public class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        private T associatedObject;

        public T AssociatedObject
        {
            get => associatedObject;
            private set
            {
                if (Equals(associatedObject, value)) return;
                associatedObject = value;
                OnPropertyChanged();
            }
        }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);

            // The context is copied at attach time only when the control already has one; later
            // changes arrive through the subscription below.
            AssociatedObject = bindable;
            if (bindable.BindingContext != null)
                BindingContext = bindable.BindingContext;

            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            AssociatedObject = null;
        }

        /// <summary>
        /// Event handler that forwards to the override below, which reads the context again from
        /// AssociatedObject.
        /// </summary>
        void OnBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
