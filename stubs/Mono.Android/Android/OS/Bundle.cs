// Stands in for the Android platform (Mono.Android): saved state handed to OnCreate.
namespace Android.OS
{
    public class Bundle
    {
    }
}
