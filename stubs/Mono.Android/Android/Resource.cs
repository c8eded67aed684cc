// Stands in for the Android platform (Mono.Android): Android's own resources, of which the app names none by id.
namespace Android
{
    public sealed class Resource
    {
    }
}
