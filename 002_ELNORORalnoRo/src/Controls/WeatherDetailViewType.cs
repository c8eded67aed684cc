/*
 * Picks how weather details are shown, either as a Table (0) or as a Graph (1).
 */
namespace ELNORO.RalnoRo.Controls
{
    public enum WeatherDetailViewType
    {
        Table = 0,
        Graph = 1
    }
}
