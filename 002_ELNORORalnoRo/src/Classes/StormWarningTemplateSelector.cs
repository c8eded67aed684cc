/*
 * Chooses how each storm warning item is displayed: the constructor builds one template per
 * control type, and OnSelectTemplate maps an item's LayoutType to the push, normal or header
 * template.
 */
using ELNORO.RalnoRo.Controls;
using ELNORO.RalnoRo.Models.StormWarning;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.Classes
{
    internal class StormWarningTemplateSelector : DataTemplateSelector
    {
        public DataTemplate NormalTemplate { get; set; }
        public DataTemplate PushTemplate { get; set; }
        public DataTemplate HeaderTemplate { get; set; }

        public StormWarningTemplateSelector()
        {
            NormalTemplate = new DataTemplate(typeof(Controls.StormWarning));
            PushTemplate = new DataTemplate(typeof(StormWarningPush));
            HeaderTemplate = new DataTemplate(typeof(WarningHeader));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The direct cast throws InvalidCastException if the bound item is not a StormWarning
            // model.
            var warning = (Models.StormWarning.StormWarning)item;

            switch (warning.LayoutType)
            {
                case StormWarningLayoutType.Layout:
                    return PushTemplate;
                case StormWarningLayoutType.CellType:
                    return NormalTemplate;
                case StormWarningLayoutType.SectionHeader:
                    return HeaderTemplate;
                // Any other layout type gets no template (null).
                default:
                    return null;
            }
        }
    }
}
