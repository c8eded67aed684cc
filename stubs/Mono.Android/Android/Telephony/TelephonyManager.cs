// Stands in for the Android platform (Mono.Android): the phone's telephony; it has no SIM, so no operator.
namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
        public string NetworkOperatorName => "";
    }
}
