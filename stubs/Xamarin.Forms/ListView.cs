// Stand-in for Xamarin.Forms: ListView, its cells and data templates. One cell per item, made anew from the template
// whenever the items or a group change.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class DataTemplate
    {
        readonly Func<object> loadTemplate;
        public DataTemplate(Func<object> loadTemplate) { this.loadTemplate = loadTemplate; }
        public object CreateContent() => loadTemplate();
    }

    public abstract class Cell : Element
    {
        public bool IsGroupHeader { get; internal set; }
        internal object Group;
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        public static readonly BindableProperty ViewProperty = BindableProperty.Create("View", typeof(View), typeof(ViewCell), null, propertyChanged: Adopt);
        public View View { get { return (View)GetValue(ViewProperty); } set { SetValue(ViewProperty, value); } }
        internal override IEnumerable<Element> LogicalChildren => new Element[] { View };
    }

    public class TextCell : Cell
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(TextCell));
        public static readonly BindableProperty DetailProperty = BindableProperty.Create("Detail", typeof(string), typeof(TextCell));
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public string Detail { get { return (string)GetValue(DetailProperty); } set { SetValue(DetailProperty, value); } }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem) { SelectedItem = selectedItem; }
        public object SelectedItem { get; }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item) { Group = group; Item = item; }
        public object Group { get; }
        public object Item { get; }
    }

    public class ListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).Follow());
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(ListView), null,
            BindingMode.OneWayToSource, propertyChanged: (b, o, n) => ((ListView)b).ItemSelected?.Invoke(b, new SelectedItemChangedEventArgs(n)));
        public static readonly BindableProperty IsPullToRefreshEnabledProperty = BindableProperty.Create("IsPullToRefreshEnabled", typeof(bool), typeof(ListView), false);
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create("IsRefreshing", typeof(bool), typeof(ListView), false, BindingMode.TwoWay);
        public static readonly BindableProperty RefreshCommandProperty = BindableProperty.Create("RefreshCommand", typeof(ICommand), typeof(ListView));

        readonly List<INotifyCollectionChanged> followed = new List<INotifyCollectionChanged>();
        DataTemplate itemTemplate, groupHeaderTemplate;
        bool isGroupingEnabled;

        public ListView() : this(ListViewCachingStrategy.RetainElement) { }
        public ListView(ListViewCachingStrategy cachingStrategy) { CachingStrategy = cachingStrategy; }

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public bool IsPullToRefreshEnabled { get { return (bool)GetValue(IsPullToRefreshEnabledProperty); } set { SetValue(IsPullToRefreshEnabledProperty, value); } }
        public bool IsRefreshing { get { return (bool)GetValue(IsRefreshingProperty); } set { SetValue(IsRefreshingProperty, value); } }
        public ICommand RefreshCommand { get { return (ICommand)GetValue(RefreshCommandProperty); } set { SetValue(RefreshCommandProperty, value); } }
        public DataTemplate ItemTemplate { get { return itemTemplate; } set { itemTemplate = value; Rebuild(); } }
        public DataTemplate GroupHeaderTemplate { get { return groupHeaderTemplate; } set { groupHeaderTemplate = value; Rebuild(); } }
        public bool IsGroupingEnabled { get { return isGroupingEnabled; } set { isGroupingEnabled = value; Follow(); } }
        public BindingBase GroupDisplayBinding { get; set; }
        public int RowHeight { get; set; } = -1;
        public bool HasUnevenRows { get; set; }
        public Color SeparatorColor { get; set; }
        /// <summary>
        /// This stub only stores the strategy, so cells are never reused. In Xamarin.Forms,
        /// RecycleElement reuses cells and gives them a new binding context.
        /// </summary>
        public ListViewCachingStrategy CachingStrategy { get; set; }
        public IReadOnlyList<Cell> Cells { get; private set; } = new Cell[0];

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        // what a tap on a row does: the item becomes the selected one, then ItemTapped is raised
        public void NotifyRowTapped(Cell cell)
        {
            if (cell.IsGroupHeader) return;
            SelectedItem = cell.BindingContext;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(cell.Group, cell.BindingContext));
        }

        // what pulling the list down does
        public void BeginRefresh()
        {
            if (!IsPullToRefreshEnabled || RefreshCommand?.CanExecute(null) == false) return;
            IsRefreshing = true;
            RefreshCommand?.Execute(null);
        }

        // follows the items and, when grouped, each group, and makes the cells anew
        void Follow()
        {
            lock (followed)
            {
                foreach (var list in followed) list.CollectionChanged -= OnCollectionChanged;
                followed.Clear();
                Add(ItemsSource);
                if (isGroupingEnabled)
                    foreach (var group in Items(ItemsSource)) Add(group);
            }
            Rebuild();
        }

        void Add(object list)
        {
            if (!(list is INotifyCollectionChanged changing)) return;
            changing.CollectionChanged += OnCollectionChanged;
            followed.Add(changing);
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Follow();

        static List<object> Items(object list)
        {
            for (var attempt = 0; ; attempt++)
            {
                try { return (list as IEnumerable)?.Cast<object>().ToList() ?? new List<object>(); }
                catch (InvalidOperationException) when (attempt < 10) { } // changed by another thread while read
            }
        }

        /// <summary>
        /// This builds a cell for every row at once, whether the row is shown or not, and replaces
        /// the whole list. Xamarin.Forms makes cells as rows come into view.
        /// </summary>
        void Rebuild()
        {
            var cells = new List<Cell>();
            foreach (var item in Items(ItemsSource))
            {
                if (!isGroupingEnabled)
                {
                    cells.Add(MakeCell(itemTemplate, item, null, false));
                    continue;
                }
                cells.Add(MakeCell(groupHeaderTemplate, item, item, true));
                foreach (var inner in Items(item)) cells.Add(MakeCell(itemTemplate, inner, item, false));
            }
            Cells = cells;
        }

        Cell MakeCell(DataTemplate template, object item, object group, bool header)
        {
            var cell = template?.CreateContent() as Cell;
            if (cell == null)
            {
                var text = new TextCell();
                if (header && GroupDisplayBinding != null) text.SetBinding(TextCell.TextProperty, GroupDisplayBinding);
                else text.Text = item?.ToString();
                cell = text;
            }
            cell.IsGroupHeader = header;
            cell.Group = group;
            cell.BindingContext = item;
            cell.Parent = this;
            return cell;
        }
    }
}
