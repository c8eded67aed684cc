// Stands in for the Android platform (Mono.Android): an app's context.
namespace Android.Content
{
    public class Context
    {
    }
}
