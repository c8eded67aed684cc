namespace ELNORO.RalnoRo.Models
{
    /// <summary>
    /// Current marks the entry for the phone's own position in the favourites list.
    /// </summary>
    public enum FavoritesWeatherLocationType
    {
        Favorite,
        Current
    }
}
