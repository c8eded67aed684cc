/*
 * Picks the cell template for the today scroller: items whose Type is 3 get the day template, and
 * all others get the data template.
 */
using ELNORO.RalnoRo.Models.Forecast;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.Controls
{
    internal class TodayScrollerTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DayTemplate { get; set; }
        public DataTemplate DataTemplate { get; set; }

        public TodayScrollerTemplateSelector()
        {
            this.DayTemplate = new DataTemplate(typeof(TodayScrollerDay));
            this.DataTemplate = new DataTemplate(typeof(TodayScrollerData));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Items that are not ScrollerData throw an InvalidCastException here.
            ScrollerData scrollerData = (ScrollerData)item;

            if (scrollerData.Type == 3)
            {
                return DayTemplate;
            }

            return DataTemplate;
        }
    }
}
