// Stand-in for Syncfusion's SfListView (no registry here serves it): a small working list built on
// Xamarin.Forms' own views. Each row is the item's template bound to the item; tapping a row
// raises ItemTapped and, in Multiple mode, toggles the row in SelectedItems (SelectionChanging
// first), showing SelectedItemTemplate for selected rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum TouchGesture { Tap, DoubleTap, Hold }

    public class ItemTappedEventArgs : EventArgs
    {
        public object ItemData { get; set; }
    }

    public class ItemSelectionChangingEventArgs : EventArgs
    {
        public IList<object> AddedItems { get; set; }
        public IList<object> RemovedItems { get; set; }
        public bool Cancel { get; set; }
    }

    public class SfListView : ContentView
    {
        readonly StackLayout rows = new StackLayout { Spacing = 0 };
        IEnumerable itemsSource;
        DataTemplate itemTemplate, selectedItemTemplate;

        public SfListView()
        {
            Content = new ScrollView { Content = rows };
            SelectedItems.CollectionChanged += (s, e) => Refresh();
        }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<ItemSelectionChangingEventArgs> SelectionChanging;

        public double ItemSize { get; set; }
        public SelectionMode SelectionMode { get; set; } = SelectionMode.Single;
        /// <summary>
        /// Stored only: this stub selects on every tap, whatever this says, unlike SfListView,
        /// which selects only on the chosen gesture.
        /// </summary>
        public TouchGesture SelectionGesture { get; set; }
        /// <summary>
        /// Stored only: selected rows get no background here, unlike SfListView, which paints them
        /// this colour.
        /// </summary>
        public Color SelectionBackgroundColor { get; set; }
        public object SelectedItem { get; set; }
        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();

        /// <summary>
        /// Rows are rebuilt only when this is set, so changes to an observable source do not show,
        /// unlike SfListView.
        /// </summary>
        public IEnumerable ItemsSource { get => itemsSource; set { itemsSource = value; Refresh(); } }
        public DataTemplate ItemTemplate { get => itemTemplate; set { itemTemplate = value; Refresh(); } }
        public DataTemplate SelectedItemTemplate { get => selectedItemTemplate; set { selectedItemTemplate = value; Refresh(); } }

        void Refresh()
        {
            rows.Children.Clear();
            if (itemsSource == null || itemTemplate == null)
                return;
            foreach (var item in itemsSource.Cast<object>().ToList())
            {
                var template = SelectedItems.Contains(item) && selectedItemTemplate != null ? selectedItemTemplate : itemTemplate;
                var content = template.CreateContent();
                var view = content as View ?? (content as ViewCell)?.View;
                view.BindingContext = item;
                if (ItemSize > 0)
                    view.HeightRequest = ItemSize;
                var tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) => OnTapped(item);
                view.GestureRecognizers.Add(tap);
                rows.Children.Add(view);
            }
        }

        void OnTapped(object item)
        {
            ItemTapped?.Invoke(this, new ItemTappedEventArgs { ItemData = item });
            if (SelectionMode == SelectionMode.None)
                return;
            bool selected = SelectedItems.Contains(item);
            var args = new ItemSelectionChangingEventArgs
            {
                AddedItems = selected ? new List<object>() : new List<object> { item },
                RemovedItems = selected ? new List<object> { item } : new List<object>()
            };
            SelectionChanging?.Invoke(this, args);
            if (args.Cancel)
                return;
            if (SelectionMode == SelectionMode.Single)
                SelectedItems.Clear();
            if (selected)
                SelectedItems.Remove(item);
            else
                SelectedItems.Add(item);
            SelectedItem = item;
        }
    }
}
