/*
 * Shows the legend image for the map type of a MapVideo or Map passed in at navigation, and closes
 * through CloseCommand. Init takes the MapType and starts the image load; Legend is set once the
 * repository returns the image bytes.
 */
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.Models.Maps;
using FreshMvvm;
using System.Windows.Input;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.PageModels.Maps
{
	public class MapLegendPageModel : BasePageModel
	{
		public MapLegendPageModel(ISettings settings, IBoilerPlate boilerPlate, IRepository repository, IResources lang) : base(settings, boilerPlate, repository, lang)
		{
			Title = lang.GetString("Legende");
		}

		private MapType _mapData = null;
		public MapType MapData
		{
			get => _mapData;
			set
			{
				if (Equals(_mapData, value))
					return;

				_mapData = value;
				RaisePropertyChanged(nameof(MapData));
			}
		}

		private byte[] _legend;
		public byte[] Legend
		{
			get => _legend;
			set
			{
				if (Equals(_legend, value))
					return;

				_legend = value;
				RaisePropertyChanged(nameof(Legend));
			}
		}

		private ICommand _closeCommand;
		public ICommand CloseCommand => _closeCommand ?? (_closeCommand = new Command(async () =>
		{
			await CoreMethods.PopPageModel();
		}));

		public override void Init(object initData)
		{
			// Only the MapType of either kind of init data is used; any other input leaves MapData
			// and Legend unset.
			if (initData is MapVideo video)
			{
				MapData = video.MapType;
				GetImage();
			}
			else if (initData is Map map)
			{
				MapData = map.MapType;
				GetImage();
			}
		}

		/// <summary>
		/// Runs without being awaited, so Legend is filled after Init has returned; a null result
		/// keeps the current legend.
		/// </summary>
		private async void GetImage()
		{
			if (MapData != null)
			{
				// Only the blue legend variant is requested, with a name built from MapData.Type.
				var legend = await Repository.GetImage($"Legend_Blue_{MapData.Type}", MapData.LegendImageBlueUrl);
				if (legend != null)
					Legend = legend.Value;
			}
		}
	}
}
