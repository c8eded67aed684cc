/*
 * Holds the localized texts for the app-recommendation mail and the rate-app prompt, read from an
 * IResources source. Each text is looked up under a key equal to its property's own name through
 * nameof, so renaming a property changes the resource key it reads. The constructor fills every
 * text at once, and Reload can be called again later to refill all of them from another resource
 * set.
 */
using ELNORO.RalnoRo.Interfaces;

namespace ELNORO.RalnoRo.Classes
{
    public class BoilerPlate : IBoilerPlate
    {
        public string AppRecMailText
        {
            get; set;
        }
        public string AppRecSubject
        {
            get; set;
        }
        public string AppRecMailError
        {
            get; set;
        }
        public string AppRecMailErrorTitle
        {
            get; set;
        }
        public string AppRecMailErrorButton
        {
            get; set;
        }
        public string RateAppLinkAppStore
        {
            get; set;
        }
        public string RateAppCancel
        {
            get; set;
        }
        public string RateAppPlayStoreHeader
        {
            get; set;
        }
        public string RateAppPlayStoreText
        {
            get; set;
        }

        public BoilerPlate(IResources lang)
        {
            Reload(lang);
        }

        public void Reload(IResources lang)
        {
            // The subject resource is a format string whose {0} receives the "AppName" resource,
            // so "Try {0}" with AppName "Weather" gives "Try Weather"; string.Format throws if the
            // looked-up format is null.
            AppRecSubject = string.Format(lang.GetString(nameof(AppRecSubject)), lang.GetString("AppName"));
            AppRecMailText = lang.GetString(nameof(AppRecMailText));
            AppRecMailError = lang.GetString(nameof(AppRecMailError));
            AppRecMailErrorTitle = lang.GetString(nameof(AppRecMailErrorTitle));
            AppRecMailErrorButton = lang.GetString(nameof(AppRecMailErrorButton));
            RateAppLinkAppStore = lang.GetString(nameof(RateAppLinkAppStore));
            RateAppCancel = lang.GetString(nameof(RateAppCancel));
            RateAppPlayStoreHeader = lang.GetString(nameof(RateAppPlayStoreHeader));
            RateAppPlayStoreText = lang.GetString(nameof(RateAppPlayStoreText));
        }
    }
}
