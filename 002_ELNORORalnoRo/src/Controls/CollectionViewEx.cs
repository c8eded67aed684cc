/*
 * Lets a view model scroll the list by binding an index: each change of ScrollToIndex calls
 * ScrollTo at once, without animation, centring that item.
 */
using Xamarin.Forms;

namespace ELNORO.RalnoRo.Controls
{
    /// <summary>
    /// A CollectionView that scrolls the item at ScrollToIndex into the middle when that index is
    /// set.
    /// </summary>
    public class CollectionViewEx : CollectionView
    {
        /// <summary>
        /// Because the callback fires only on a change, the default 0 causes no scroll on its own,
        /// and setting the index the property already holds scrolls nothing.
        /// </summary>
        public static readonly BindableProperty ScrollToIndexProperty = BindableProperty.Create(nameof(ScrollToIndex),
                                                                                                typeof(int),
                                                                                                typeof(CollectionViewEx),
                                                                                                0,
                                                                                                propertyChanged: (bindable, oldValue, newValue) =>
                                                                                                    ((CollectionViewEx) bindable).ScrollTo((int) newValue, position: ScrollToPosition.Center, animate: false));

        public int ScrollToIndex
        {
            get => (int) GetValue(ScrollToIndexProperty);
            set => SetValue(ScrollToIndexProperty, value);
        }
    }
}
