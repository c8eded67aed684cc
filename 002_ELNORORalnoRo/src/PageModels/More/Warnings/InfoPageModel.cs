/*
 * Shows details for one storm warning type. Init stores the type passed as navigation data, for
 * example from the warnings config page, in Type, whose change notification updates the bound
 * view. Init data of any other kind leaves Type unchanged.
 */
using FENRATRA.Weather.Models;
using FENRATRA.Weather.Models.StormWarnings;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models;
using Xamarin.Forms;
using StormWarningType = ELNORO.RalnoRo.Models.StormWarning.StormWarningType;

namespace ELNORO.RalnoRo.PageModels.More.Warnings
{
	public class InfoPageModel : BasePageModel
	{

        #region Members

        private FENRATRA.Weather.Models.StormWarnings.StormWarningType _type;

        #endregion

        #region Properties

        public FENRATRA.Weather.Models.StormWarnings.StormWarningType Type
        {
            get => _type;
            set
            {
                // Assigning the same or an equal type raises no notification.
                if (Equals(_type, value))
                {
                    return;
                }
                _type = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Constructor

        /// <inheritdoc />
        public InfoPageModel(
            ISettings settings,
            IBoilerPlate boilerPlate,
            IRepository repository,
            IResources lang)
            : base(settings, boilerPlate, repository, lang)
        {
            // The title comes from the localized "Info" resource.
            Title = lang.GetString("Info");
        }

        #endregion

        #region Instance Methods

        /// <inheritdoc />
        public override void Init(object initData)
        {
            base.Init(initData);
            if (initData is StormWarningType type)
            {
                // Assigns the models type to a property of the FENRATRA type, which compiles only
                // through an assignment or conversion not visible here.
                Type = type;
            }
        }

        #endregion

    }
}
