using System.Collections.ObjectModel;
using System.Linq;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models.XlForecast;

namespace ELNORO.RalnoRo.PageModels.Trend
{
    /// <summary>
    /// Info page model splitting forecast models into free ones and WelvaZo ones, with a count of
    /// the latter.
    /// </summary>
    public class TrendLegendPageModel : BasePageModel
    {
        private ObservableCollection<WeatherModelType> _freeWeatherModels;
        public ObservableCollection<WeatherModelType> FreeWeatherModels
        {
            get => _freeWeatherModels;
            set
            {
                if (Equals(_freeWeatherModels, value)) return;
                _freeWeatherModels = value;
                RaisePropertyChanged();
            }
        }
        
        private ObservableCollection<WeatherModelType> _welvaZoWeatherModels;
        public ObservableCollection<WeatherModelType> WelvaZoWeatherModels
        {
            get => _welvaZoWeatherModels;
            set
            {
                if (Equals(_welvaZoWeatherModels, value)) return;
                _welvaZoWeatherModels = value;
                RaisePropertyChanged();
            }
        }

        private string _additionalModels;
        public string AdditionalModels
        {
            get => _additionalModels;
            set
            {
                if (string.Equals(_additionalModels, value)) return;
                _additionalModels = value;
                RaisePropertyChanged();
            }
        }
        
        
        public TrendLegendPageModel(ISettings settings, IBoilerPlate boilerPlate, IRepository repository,
            IResources lang) : base(settings, boilerPlate, repository, lang)
        {
            //set Title
            Title = lang.GetString("Info");

            FillWeatherModels();
        }

        
        /// <summary>
        /// async void from the constructor, so like TrendConfigPageModel.SetData it catches an
        /// exception from the repository here itself.
        /// </summary>
        private async void FillWeatherModels()
        {
            try
            {
                var weatherModels = await Repository.GetWeatherModelTypes(false);
                // On null all three properties stay null and the page shows no lists or count text.
                if (weatherModels != null)
                {
                    FreeWeatherModels = new ObservableCollection<WeatherModelType>(weatherModels.Where(m => !m.WelvaZo).ToList());
                    WelvaZoWeatherModels = new ObservableCollection<WeatherModelType>(weatherModels.Where(m => m.WelvaZo).ToList());
                    // The localized text takes the count as placeholder {0}; with three WelvaZo models
                    // it is filled with 3.
                    AdditionalModels = string.Format(Lang.GetString("Modellvergleiche"), WelvaZoWeatherModels.Count);
                }
            }
            catch
            {
                // A failed load leaves the page as null does, without lists or count text.
            }
        }
    }
}
