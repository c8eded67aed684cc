using ELNORO.RalnoRo.Common.Api;
using ELNORO.RalnoRo.Common.Model;
using ELNORO.RalnoRo.Common.Utils;
using ELNORO.RalnoRo.Services;
using FreshMvvm;
using Plugin.PushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using ELNORO.RalnoRo.ViewModels;
using ELNORO.RalnoRo.Common.Config;
using ELNORO.RalnoRo.Services.Utils;
using ELNORO.RalnoRo.Common.Api.V2;
using static ELNORO.RalnoRo.Services.ConnectionServices;
using ELNORO.RalnoRo.Common.Api.V2.Coupons;
using ELNORO.RalnoRo.Common.Api.V2.Gps;

namespace ELNORO.RalnoRo.Pages.More
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MorePage : BasePage
    {

        /// <summary>
        /// No logic lives here; every value shown comes from bindings to the page's view model.
        /// </summary>
        public MorePage()
        {
            // The XAML bindings stay empty until a binding context supplies Title, IsBusy,
            // ItemList and SelectedItem.
            InitializeComponent();
        }
    }
}
