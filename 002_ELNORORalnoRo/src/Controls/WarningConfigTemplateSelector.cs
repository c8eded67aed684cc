/*
 * Picks the cell template for each storm warning settings row from its LayoutType. The four
 * templates are built in the constructor and can be replaced through their public setters.
 */
using ELNORO.RalnoRo.Models.StormWarning;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.Controls
{
    internal class WarningConfigTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DwdTemplate { get; set; }
        public DataTemplate WelvaZoTemplate { get; set; }
        public DataTemplate NoWelvaZoTemplate { get; set; }
        public DataTemplate HeaderTemplate { get; set; }

        public WarningConfigTemplateSelector()
        {
            this.DwdTemplate = new DataTemplate(typeof(WarningDwd));
            this.WelvaZoTemplate = new DataTemplate(typeof(WarningWelvaZo));
            this.NoWelvaZoTemplate = new DataTemplate(typeof(WarningNoWelvaZo));
            this.HeaderTemplate = new DataTemplate(typeof(WarningHeader));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The cast throws for items that are not StormWarningConfig.
            StormWarningConfig config = (StormWarningConfig)item;

            // LayoutType 1 is the header, 2 is DWD, 3 is WelvaZo and 4 is no-WelvaZo.
            switch (config.LayoutType)
            {
                case 1:
                    return HeaderTemplate;
                case 2:
                    return DwdTemplate;
                case 3:
                    return WelvaZoTemplate;
                case 4:
                    return NoWelvaZoTemplate;
                default:
                    // Any other LayoutType gets no template.
                    return null;
            }
        }
    }
}
