/*
 * Holds the texts for the app-recommendation mail and the rate-app prompts, covering the mail
 * body, subject, error dialog and store texts. Every text property is read-only, and Reload is the
 * only member that takes input.
 */
namespace ELNORO.RalnoRo.Interfaces
{
    public interface IBoilerPlate
    {
        string AppRecMailText { get; }
        string AppRecSubject { get; }
        string AppRecMailError { get; }
        string AppRecMailErrorTitle { get; }
        string AppRecMailErrorButton { get; }
        string RateAppLinkAppStore { get; }
        string RateAppCancel { get; }
        string RateAppPlayStoreHeader { get; }
        string RateAppPlayStoreText { get; }
        /// <summary>
        /// Takes the IResources to refill the texts from; the properties have no setters here, so
        /// changes go through this call.
        /// </summary>
        void Reload(IResources lang);
    }
}
