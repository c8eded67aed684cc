/*
 * Builds a send intent with a recommendation mail. It strips the paragraph and link markup from
 * the boilerplate text and inserts the app's Play Store web link. It then lets the user pick a
 * mail app, and shows an error dialog if none can handle it.
 */
using Android.Content;
using AndroidX.AppCompat.App;
using ELNORO.RalnoRo.AppServices;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Interfaces;
using Plugin.CurrentActivity;

namespace ELNORO.RalnoRo.Droid.AppServices
{
    public class RecommendAppService : IRecommendApp
    {
        public void SendAppRecMail(string appId, IBoilerPlate boilerPlate, CommonColor tintColor)
        {
            var emailIntent = new Intent(Intent.ActionSend);
            emailIntent.SetType("text/html");
            emailIntent.PutExtra(Intent.ExtraSubject, boilerPlate.AppRecSubject);
            // "</p><p>" is replaced first so paragraph breaks survive: "<p>A</p><p>B</p>" becomes
            // "A", two newlines, "B".
            var bodyText = boilerPlate.AppRecMailText.Replace("</p><p>", "\n\n").Replace("Zur App</a>", "").Replace("To App</a>", "").Replace("<p>", "").Replace("</p>", "");
            // The text needs a {0} placeholder for the link, and a stray brace makes string.Format
            // throw.
            bodyText = string.Format(bodyText, "https://play.google.com/store/apps/details?id=" + appId);
            emailIntent.PutExtra(Intent.ExtraText, bodyText);

            try
            {
                CrossCurrentActivity.Current.Activity.StartActivity(Intent.CreateChooser(emailIntent, FreshMvvm.FreshIOC.Container.Resolve<IResources>().GetString("Sende E-Mail...")));
            }
            catch (ActivityNotFoundException)
            {
                new AlertDialog.Builder(CrossCurrentActivity.Current.Activity)
                    .SetTitle(boilerPlate.AppRecMailErrorTitle)
                    .SetMessage(boilerPlate.AppRecMailError)
                    .SetNegativeButton(boilerPlate.AppRecMailErrorButton, (c, d) => { })
                    .Show();
            }
        }

    }
}
