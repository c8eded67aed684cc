/*
 * Base content page that keeps iOS content inside the safe area and hides the navigation bar while
 * IsFullscreen is true.
 */
using Xamarin.Forms;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace ELNORO.RalnoRo.Pages
{
    public class BasePage : ContentPage
    {
        public BasePage()
        {
            // The property-changed callback does not run for the default value, so the constructor
            // applies the starting state once: with false, the bar stays shown.
            InitFullscreen();

            this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
        }

        void InitFullscreen()
        {
            OnIsFullscreenChanged(this, false, IsFullscreen);
        }

        public static BindableProperty IsFullscreenProperty =
            BindableProperty.Create("IsFullscreen",
            typeof(bool), typeof(BasePage), false,
            propertyChanged: OnIsFullscreenChanged);

        public bool IsFullscreen
        {
            get => (bool)GetValue(IsFullscreenProperty);
            set
            {
                // Returning early on an unchanged value avoids a redundant change notification.
                if (IsFullscreen == value)
                    return;

                SetValue(IsFullscreenProperty, value);
                OnPropertyChanged();
            }
        }

        static void OnIsFullscreenChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // The bar is the inverse of the flag: true hides it, false shows it.
            NavigationPage.SetHasNavigationBar(bindable as BasePage, !(bool)newvalue);
        }
    }
}
