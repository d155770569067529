/*
 * Loads the bill-of-material items of the currently selected order each time the view loads,
 * numbers them in sequence and exposes them to the table through a CollectionViewSource. Four
 * Visibility properties let the table show its child order, status, comments and operation columns
 * only when at least one loaded item has a non-null value in that field. Everything depends on the
 * order repository's SelectedOrder being set before LoadedCommand runs; without it, nothing is
 * loaded and the previous list and visibilities stay as they were.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Models.Order;
using Lorvomex.MF.Reports.Views.Views.Inventory;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Lorvomex.MF.Reports.Views.ViewModels.Inventory
{
    public class BomTableViewModel : ObservableObject
    {
        private readonly IBomRepository _bomRepository;
        private readonly IOrderRepository _orderRepository;
        public BomTableView View;

        //Variables
        private CollectionViewSource _viewList;
        /// <summary>
        /// Unlike the other three flags this has no initializer, so it holds the enum default,
        /// Visible, until Loaded first runs.
        /// </summary>
        private Visibility _operationsVisibility;
        private Visibility _childOrderVisibility = Visibility.Collapsed;
        private Visibility _itemStatusVisiblity = Visibility.Collapsed;
        private Visibility _commentsVisibility = Visibility.Collapsed;

        public BomTableViewModel(IBomRepository bomRepository, IOrderRepository orderRepository, ILanguageManager languageManager)
        {
            _bomRepository = bomRepository;
            _orderRepository = orderRepository;
            LanguageManager = languageManager;

            LoadedCommand = new RelayCommand(Loaded);
            UnloadedCommand = new RelayCommand(Unloaded);
        }

        //Commands
        public ICommand LoadedCommand { get; set; }
        public ICommand UnloadedCommand { get; set; }
        public ILanguageManager LanguageManager { get; }

        //Properties
        public CollectionViewSource ViewList
        {
            get { return _viewList; }
            set
            {
                _viewList = value;
                OnPropertyChanged(nameof(ViewList));
            }
        }

        public Visibility ChildOrderVisibility
        {
            get { return _childOrderVisibility; }
            set
            {
                _childOrderVisibility = value;
                OnPropertyChanged(nameof(ChildOrderVisibility));
            }
        }

        public Visibility ItemStatusVisibility
        {
            get { return _itemStatusVisiblity; }
            set
            {
                _itemStatusVisiblity = value;
                OnPropertyChanged(nameof(ItemStatusVisibility));
            }
        }

        public Visibility CommentsVisibility
        {
            get { return _commentsVisibility; }
            set
            {
                _commentsVisibility = value;
                OnPropertyChanged(nameof(CommentsVisibility));
            }
        }

        public Visibility OperationsVisibility
        {
            get { return _operationsVisibility; }
            set
            {
                _operationsVisibility = value;
                OnPropertyChanged(nameof(OperationsVisibility));
            }
        }

        private void Loaded()
        {
            // With no selected order there is nothing to query, so the list and column
            // visibilities keep their last values.
            if (_orderRepository.SelectedOrder == null) return;
            // Replaces the order's BomItems with a fresh collection on every load, so the view
            // always shows what the repository returns now rather than an earlier copy.
            _orderRepository.SelectedOrder.BomItems = new ObservableCollection<BomItem>(_bomRepository.GetBomItems(_orderRepository.SelectedOrder.ID));
            // A column is shown if any item uses its field: with five items where only one has a
            // ChildOrderDocNumber, the child order column is Visible; with none, it is Collapsed.
            ChildOrderVisibility = Convert(_orderRepository.SelectedOrder.BomItems.Any(item => item.ChildOrderDocNumber != null));
            ItemStatusVisibility = Convert(_orderRepository.SelectedOrder.BomItems.Any(item => item.Status != null));
            CommentsVisibility = Convert(_orderRepository.SelectedOrder.BomItems.Any(item => item.Comments != null));
            OperationsVisibility = Convert(_orderRepository.SelectedOrder.BomItems.Any(item => item.Operation != null));
            // Numbers items in collection order, 1, 2, 3 and so on; because the collection is
            // rebuilt above, numbering restarts at 1 on each load.
            int lp = 1;
            foreach (BomItem item in _orderRepository.SelectedOrder.BomItems)
                item.LP = lp++;
            // A new CollectionViewSource is assigned on every load so the ViewList change
            // notification makes bindings pick up the new source; since LP follows enumeration
            // order, sorting by it keeps the repository's order.
            ViewList = new CollectionViewSource();
            ViewList.Source = _orderRepository.SelectedOrder.BomItems.OrderBy(x => x.LP);
        }

        private void Unloaded()
        {
        }

        /// <summary>
        /// Maps true to Visible and false to Collapsed, so a hidden column takes no layout space.
        /// </summary>
        private Visibility Convert(bool flag)
        {
            if (flag)
                return Visibility.Visible;
            else return Visibility.Collapsed;
        }
    }
}
