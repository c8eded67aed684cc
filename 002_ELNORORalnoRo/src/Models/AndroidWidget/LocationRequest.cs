/*
 * Carries the Id of a widget that asks for a location.
 */
namespace ELNORO.RalnoRo.Models.AndroidWidget
{
	public class LocationRequest
    {
        public int WidgetId { get; set; }
    }
}
