/*
 * Picks between two views by the host page's shape: each setter and each SizeChanged of the page
 * calls Update, so the result holds whatever order the properties are set in.
 */
using System;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.Controls
{
    /// <summary>
    /// Shows Landscape while Page is wider than high, Portrait otherwise, and switches when the
    /// page changes its size.
    /// </summary>
    public class RotationalView : ContentView
    {
        private Page _page;
        private View _landscape;
        private View _portrait;

        public Page Page
        {
            get => _page;
            set
            {
                // The old page is unhooked first, so a replaced page no longer drives this view.
                if (_page != null)
                    _page.SizeChanged -= PageSizeChanged;
                _page = value;
                if (_page != null)
                    _page.SizeChanged += PageSizeChanged;
                Update();
            }
        }

        public View Landscape
        {
            get => _landscape;
            set
            {
                _landscape = value;
                Update();
            }
        }

        public View Portrait
        {
            get => _portrait;
            set
            {
                _portrait = value;
                Update();
            }
        }

        private void PageSizeChanged(object sender, EventArgs e) => Update();

        private void Update()
        {
            // Without a page, or while the page is square or not yet measured, Portrait is shown.
            Content = _page != null && _page.Width > _page.Height ? Landscape : Portrait;
        }
    }
}
