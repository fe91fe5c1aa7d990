/*
 * Pages a list through an IPageControlContract. The control asks the contract for a row count,
 * turns it into a page count, and then requests one page of rows at a time, starting at index
 * (page - 1) * PageSize. A change to PageContract, Filter, Reset or PageSize recounts and returns
 * to page 1, while a change to Refresh and the four buttons go through ChangePage. Every load sets
 * ItemsSource, updates the page text and then raises PageChanged, in that order.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace PagingControlProject.Custom_Control
{
    /// <summary>
    /// First, previous, next and last buttons over a paged list. The page contract (the list's view
    /// model) gives the row count and one page of rows for the filter, which is its sort and search
    /// data. Flipping Reset counts the rows again and goes back to the first page; flipping Refresh
    /// loads the current page again.
    /// </summary>
    public class PagingControl : UserControl
    {
        /// <summary>
        /// Four of the five property callbacks go to OnResetChanged, so binding a new contract,
        /// filter or page size starts again from page 1. WPF calls a callback when its value
        /// changes, so Reset and Refresh act as toggles: a flip either way triggers them.
        /// </summary>
        public static readonly DependencyProperty PageContractProperty = DependencyProperty.Register(
            nameof(PageContract), typeof(IPageControlContract), typeof(PagingControl), new PropertyMetadata(null, OnResetChanged));

        public static readonly DependencyProperty FilterProperty = DependencyProperty.Register(
            nameof(Filter), typeof(object), typeof(PagingControl), new PropertyMetadata(null, OnResetChanged));

        public static readonly DependencyProperty ResetProperty = DependencyProperty.Register(
            nameof(Reset), typeof(bool), typeof(PagingControl), new PropertyMetadata(false, OnResetChanged));

        public static readonly DependencyProperty RefreshProperty = DependencyProperty.Register(
            nameof(Refresh), typeof(bool), typeof(PagingControl), new PropertyMetadata(false, OnRefreshChanged));

        /// <summary>
        /// PageSize defaults to 20, and a value of zero or less makes CountAndLoadFirstPage do
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty PageSizeProperty = DependencyProperty.Register(
            nameof(PageSize), typeof(int), typeof(PagingControl), new PropertyMetadata(20, OnResetChanged));

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(ICollection<object>), typeof(PagingControl), new PropertyMetadata(null));

        public static readonly RoutedEvent PageChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(PageChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PagingControl));

        private readonly TextBlock _pageText = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 8, 0) };
        /// <summary>
        /// _page stays between 1 and _totalPages through every button move, and _totalPages is at
        /// least 1, even for an empty list.
        /// </summary>
        private int _page = 1;
        private int _totalPages = 1;

        public PagingControl()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            panel.Children.Add(NewButton("<<", PageChanges.First));
            panel.Children.Add(NewButton("<", PageChanges.Previous));
            panel.Children.Add(_pageText);
            panel.Children.Add(NewButton(">", PageChanges.Next));
            panel.Children.Add(NewButton(">>", PageChanges.Last));
            Content = panel;
            // Shows "Page 1 of 1" until a contract is bound and counted.
            ShowPage();
        }

        public IPageControlContract PageContract
        {
            get { return (IPageControlContract)GetValue(PageContractProperty); }
            set { SetValue(PageContractProperty, value); }
        }

        /// <summary>
        /// Handed to the contract with each page request; a SortData when none is bound.
        /// </summary>
        public object Filter
        {
            get { return GetValue(FilterProperty); }
            set { SetValue(FilterProperty, value); }
        }

        public bool Reset
        {
            get { return (bool)GetValue(ResetProperty); }
            set { SetValue(ResetProperty, value); }
        }

        public bool Refresh
        {
            get { return (bool)GetValue(RefreshProperty); }
            set { SetValue(RefreshProperty, value); }
        }

        public int PageSize
        {
            get { return (int)GetValue(PageSizeProperty); }
            set { SetValue(PageSizeProperty, value); }
        }

        /// <summary>
        /// The rows of the current page, as the contract returned them.
        /// </summary>
        public ICollection<object> ItemsSource
        {
            get { return (ICollection<object>)GetValue(ItemsSourceProperty); }
            private set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Raised with PageChangedEventArgs after a page is loaded.
        /// </summary>
        public event RoutedEventHandler PageChanged
        {
            add { AddHandler(PageChangedEvent, value); }
            remove { RemoveHandler(PageChangedEvent, value); }
        }

        private Button NewButton(string text, PageChanges change)
        {
            var button = new Button { Content = text, MinWidth = 32, Margin = new Thickness(2) };
            button.Click += (s, e) => ChangePage(change);
            return button;
        }

        /// <summary>
        /// This is async void because a property callback cannot be awaited, and the first page
        /// loads only after the count task completes.
        /// </summary>
        private static async void OnResetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            await ((PagingControl)d).CountAndLoadFirstPage();
        }

        /// <summary>
        /// Reloads the current page with the current filter but does not recount, so a changed row
        /// count does not update _totalPages.
        /// </summary>
        private static void OnRefreshChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PagingControl)d).ChangePage(PageChanges.Current);
        }

        private async Task CountAndLoadFirstPage()
        {
            // Without a contract, or with a page size of zero or less, the old page state and rows
            // are kept.
            if (PageContract == null || PageSize <= 0)
            {
                return;
            }
            int count = await PageContract.GetTotalCount();
            // Ceiling division: 45 rows at 20 per page gives (45 + 19) / 20 = 3 pages, and 0 rows
            // gives 0, which is raised to 1.
            _totalPages = Math.Max(1, (count + PageSize - 1) / PageSize);
            _page = 1;
            // Current leaves _page at 1 and forces the load.
            ChangePage(PageChanges.Current);
        }

        private void ChangePage(PageChanges change)
        {
            if (PageContract == null)
            {
                return;
            }
            int oldPage = _page;
            // Current has no case here, so _page is kept as it is.
            switch (change)
            {
                case PageChanges.First:
                    _page = 1;
                    break;
                case PageChanges.Previous:
                    _page = Math.Max(1, _page - 1);
                    break;
                case PageChanges.Next:
                    _page = Math.Min(_totalPages, _page + 1);
                    break;
                case PageChanges.Last:
                    _page = _totalPages;
                    break;
            }
            // A button that would not move the page, such as Next on the last page or First on the
            // first, returns without loading or raising the event. Current always reloads.
            if (change != PageChanges.Current && _page == oldPage)
            {
                return;
            }
            // On page 3 with 20 rows per page, this asks for 20 rows starting at index 40. An
            // unbound Filter is replaced by an empty SortData.
            ItemsSource = PageContract.GetRecordsBy((_page - 1) * PageSize, PageSize, Filter ?? new SortData());
            ShowPage();
            // The event carries the page before and after the change, plus the page count, and for
            // a reload both pages are equal.
            RaiseEvent(new PageChangedEventArgs(PageChangedEvent, oldPage, _page, _totalPages));
        }

        private void ShowPage()
        {
            _pageText.Text = "Page " + _page + " of " + _totalPages;
        }
    }
}
