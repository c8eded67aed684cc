/*
 * Reports whether Xamarin.Forms is initialized, so shared code can check first.
 */
using ELNORO.RalnoRo.AppServices;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.Droid.AppServices
{
    public class FormsIsInitializedService : IFormsIsInitialized
    {
        public bool IsInitialized()
        {
            return Forms.IsInitialized;
        }
    }
}
