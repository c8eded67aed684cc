namespace ELNORO.RalnoRo.Models
{
    /// <summary>
    /// Unit the user picked for wind speeds. Kmh comes first, so it is the default.
    /// </summary>
    public enum WindType
    {
        Kmh,
        Ms,
        Bft
    }
}
