/*
 * Loads the forecast model types from the repository when the page model is built, and marks each
 * as shown or hidden by the WelvaZo setting. It exposes them as a bindable collection. When the
 * view disappears, the current list is handed back to Repository.UpdateWeatherModelTypes.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models.XlForecast;

namespace ELNORO.RalnoRo.PageModels.Trend
{
    public class TrendConfigPageModel : BasePageModel
    {
        private ObservableCollection<WeatherModelType> _xlWeatherModels;
        public ObservableCollection<WeatherModelType> XlWeatherModels
        {
            get => _xlWeatherModels;
            set
            {
                // Assigning the same collection instance again raises no change notification.
                if (Equals(_xlWeatherModels, value)) return;
                _xlWeatherModels = value;
                RaisePropertyChanged();
            }
        }
        
        
        public TrendConfigPageModel(ISettings settings, IBoilerPlate boilerPlate, IRepository repository,
            IResources lang) : base(settings, boilerPlate, repository, lang)
        {
            //set Title
            Title = lang.GetString("Einstellungen");

            // SetData is async void, so the constructor returns before loading ends and
            // XlWeatherModels stays null until then.
            SetData();
        }
        
        
        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            // This is null if the view closes before loading completes or the repository returned
            // null; then nothing is saved.
            if (XlWeatherModels != null)
                Repository.UpdateWeatherModelTypes(XlWeatherModels.ToList());
            base.ViewIsDisappearing(sender, e);
        }
        
        
        private async void SetData()
        {
            try
            {
                var models = await Repository.GetWeatherModelTypes(false);

                if (models != null)
                {
                    foreach (var model in models)
                    {
                        // A model with WelvaZo set is shown only when Settings.WelvaZo is on; models
                        // without it always show.
                        model.Show = Settings.WelvaZo || !model.WelvaZo;
                    }

                    XlWeatherModels = new ObservableCollection<WeatherModelType>(models.ToList());
                }
            }
            catch
            {
                // Any load failure yields an empty list rather than escaping the async void
                // method.
                XlWeatherModels = new ObservableCollection<WeatherModelType>();
            }
        }
    }
}
