// Stands in for the Android platform (Mono.Android): a uri, kept as its text.
namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        private readonly string _text;

        private Uri(string text) => _text = text;

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri WithAppendedPath(Uri baseUri, string pathSegment) => new Uri(baseUri._text.TrimEnd('/') + "/" + System.Uri.EscapeDataString(pathSegment));

        public override string ToString() => _text;
    }
}
