using System;
using System.Collections;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Lorvomex.MF.Reports.Common.PaginationBase
{
    /// <summary>
    /// A screen that shows its list a page at a time: ViewList's filter View_Filter lets through
    /// the items of CurrentPage, ItemPerPage a page.
    /// </summary>
    public abstract class PageViewModelBase : ObservableObject
    {
        private CollectionViewSource _viewList = new CollectionViewSource();
        private int _currentPage = 1;
        private int _itemPerPage = 1;
        private int _totalPages = 1;
        private bool _previousPageEnabled;
        private bool _nextPageEnabled;

        public CollectionViewSource ViewList { get => _viewList; set => SetProperty(ref _viewList, value); }
        public int CurrentPage { get => _currentPage; set => SetProperty(ref _currentPage, value); }
        public int ItemPerPage { get => _itemPerPage; set => SetProperty(ref _itemPerPage, value); }
        public int TotalPages { get => _totalPages; set => SetProperty(ref _totalPages, value); }
        public bool PreviousPageEnabled { get => _previousPageEnabled; set => SetProperty(ref _previousPageEnabled, value); }
        public bool NextPageEnabled { get => _nextPageEnabled; set => SetProperty(ref _nextPageEnabled, value); }
        public ICommand NextPageCommand { get; set; }
        public ICommand PreviousPageCommand { get; set; }

        /// <summary>
        /// Pages needed for the items; an empty list still has one page.
        /// </summary>
        public int CalculateTotalPages(int itemCount)
        {
            return Math.Max(1, (int)Math.Ceiling(itemCount / (double)ItemPerPage));
        }

        /// <summary>
        /// The page that holds the item at this index of the list, or -1 for no item.
        /// </summary>
        public int FindItemPage(int itemIndex)
        {
            return itemIndex < 0 ? -1 : itemIndex / ItemPerPage + 1;
        }

        public void View_Filter(object sender, FilterEventArgs e)
        {
            // A list is searched as it is; another sequence is copied first.
            var source = ViewList?.Source as IList ?? (ViewList?.Source as IEnumerable)?.Cast<object>().ToList();
            var index = source?.IndexOf(e.Item) ?? -1;
            e.Accepted = index >= (CurrentPage - 1) * ItemPerPage && index < CurrentPage * ItemPerPage;
        }
    }
}
