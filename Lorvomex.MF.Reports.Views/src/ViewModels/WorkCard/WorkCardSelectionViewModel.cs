/*
 * Drives a paged picker page that first lists the selected order's operations and then the merged
 * machine entries for the operation picked. Loaded dispatches on SelectionType; each listing path
 * rebuilds ViewList as a new CollectionViewSource over a fresh list, resets paging to page 1 with
 * 15 items, hooks View_Filter and recomputes TotalPages. SelectItem routes a click by the item's
 * runtime type. An operation pick rebuilds the list in place with machines. A machine entry or the
 * null entry is stored in MachineCenterRepository before navigating back. MachineLoaded narrows
 * the machines to the selected operation's centre and machine unless a setting allows unassigned
 * ones, and may pick a match by itself.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using CommunityToolkit.Mvvm.Input;
using Lorvomex.MF.Reports.Common.PaginationBase;
using Lorvomex.MF.Reports.Common.PaginationBase.Commands;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Common;
using System.Windows.Input;
using Lorvomex.MF.Reports.Models.Machine;
using Lorvomex.MF.Reports.Models.Operation;
using Lorvomex.MF.Reports.Models.Utils;
using Lorvomex.MF.Reports.Views.Views.WorkCard;
using System.Collections.ObjectModel;
using System.Windows;
using Lorvomex.MF.Reports.Models;

namespace Lorvomex.MF.Reports.Views.ViewModels.WorkCard
{
    public sealed class WorkCardSelectionViewModel : PageViewModelBase
    {
        #region Private Members

        private readonly INavigationService _navigationService;
        private readonly IJobService _jobService;
        private readonly IUserRepository _userRepository;
        private readonly ISettingsService _settingsService;
        private readonly IOrderService _orderService;
        private ICommand _loadedCommand;

        #endregion

        #region Public Members

        public WorkCardSelectionView View;

        #endregion

        /// <summary>
        /// Paging commands are bound to this instance, and SelectItemCommand is the single entry
        /// point for clicks from the view.
        /// </summary>
        public WorkCardSelectionViewModel(IOrderRepository orderRepository, IMachineCenterRepository machineCenterRepository, INavigationService navigationService, IJobService jobService, ILanguageManager languageManager, IUserRepository userRepository, ISettingsService settingsService, IOrderService orderService)
        {
            //Commands
            NextPageCommand = new NextPageCommand(this);
            PreviousPageCommand = new PreviousPageCommand(this);

            //Services
            _userRepository = userRepository;
            _settingsService = settingsService;
            _jobService = jobService;
            _orderService = orderService;
            _navigationService = navigationService;
            OrderRepository = orderRepository;
            MachineCenterRepository = machineCenterRepository;
            LanguageManager = languageManager;
            LoadedCommand = new AsyncRelayCommand(Loaded);
            UnloadedCommand = new RelayCommand(Unloaded);

            #region ConnectWithView
            SelectItemCommand = new AsyncRelayCommand<object>(SelectItem);
            #endregion
        }

        /// <summary>
        /// Clears the title that MachineLoaded puts on the navigation bar.
        /// </summary>
        private void Unloaded()
        {
            _navigationService.Title = "";
        }

        public ICommand UnloadedCommand { get; set; }

        /// <summary>
        /// Loaded reads SelectionType, so the value it has at that moment picks the list; a value
        /// other than the two handled here leaves the page unchanged.
        /// </summary>
        private async Task Loaded()
        {
            switch (SelectionType)
            {
                case SelectionType.Operation:
                    // The argument is ignored by OperationLoaded.
                    await OperationLoaded(null).ConfigureAwait(true);
                    break;
                case SelectionType.Machine:
                    CurrentPage = 1;
                    ItemPerPage = 15;
                    await MachineLoaded().ConfigureAwait(true);
                    break;
            }

            await Task.CompletedTask;
        }

        public ICommand SelectItemCommand { get; }

        public ICommand LoadedCommand
        {
            get => _loadedCommand;
            private set
            {
                _loadedCommand = value;
                OnPropertyChanged("LoadedCommand");
            }
        }
        public IMachineCenterRepository MachineCenterRepository { get; }
        public ILanguageManager LanguageManager { get; }
        public IOrderRepository OrderRepository { get; }
        /// <summary>
        /// Only Loaded reads this value.
        /// </summary>
        public SelectionType SelectionType { get; set; }

        /// <summary>
        /// Reloads the selected order by ID with all dependencies so its OrderOperations are filled
        /// before listing them. With no selected order, Source is null and TotalPages is computed
        /// from a count of 0.
        /// </summary>
        private Task OperationLoaded(object arg)
        {
            if (OrderRepository.SelectedOrder != null)
                OrderRepository.SelectedOrder = _orderService.GetOrderWithAllDependencies(OrderRepository.SelectedOrder.ID);

            ViewList = new CollectionViewSource()
            {
                Source = OrderRepository.SelectedOrder?.OrderOperations.ToList()
            };
            CurrentPage = 1;
            ItemPerPage = 15;
            TotalPages = CalculateTotalPages(OrderRepository.SelectedOrder?.OrderOperations.Count ?? 0);
            ViewList.Filter += View_Filter;
            PreviousPageEnabled = false;
            NextPageCommand.CanExecute(null);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Items are told apart by runtime type, so the operation and machine steps can share one
        /// command. A null or any other object does nothing.
        /// </summary>
        private async Task SelectItem(object arg)
        {
            if (arg is OrderOperation operation)
            {
                OrderRepository.SelectedOperation = operation;
                // Moves to the machine step on the same page instead of navigating.
                await MachineLoaded().ConfigureAwait(false);
                return;
            }

            if (arg is MergedMachines mergedMachine)
            {
                MachineCenterRepository.SelectedMergedMachines = mergedMachine;
                _navigationService.ReturnCommand.Execute(null);
                return;
            }

            // The appended placeholder entry means "no machine" and clears any earlier machine
            // choice.
            if (arg is NullViewItem)
            {
                MachineCenterRepository.SelectedMergedMachines = null;
                _navigationService.ReturnCommand.Execute(null);
                return;
            }

            await Task.CompletedTask;
        }

        /// <summary>
        /// Dereferences OrderRepository.SelectedOperation and _userRepository.SelectedUser, so both
        /// must be set before this runs.
        /// </summary>
        private Task MachineLoaded()
        {
            var machineCollection = new ObservableCollection<INullViewItem>();

            _navigationService.Title = LanguageManager.CommonManager.SelectMachineCenter;


            // When unassigned machines may be selected, every merged entry is offered regardless
            // of the operation's centre or machine.
            if (!_settingsService.GetSettingCanSelectUnassignedMachines())
            {
                if (OrderRepository.SelectedOperation.MachineCenterId != null)
                {
                    if (OrderRepository.SelectedOperation.Machine != null)
                    {
                        // Both machine ID and centre ID must match; entries lacking either never
                        // match. If nothing matches, item is null, SelectItem does nothing, and
                        // the page shows an empty list.
                        var item = MachineCenterRepository.MergedMachinesCollection?.FirstOrDefault(c => c.Machine?.ID == OrderRepository.SelectedOperation.Machine.ID && c.MachineCenter?.ID == OrderRepository.SelectedOperation.MachineCenterId);
                        // Not awaited, so after a match triggers the return navigation the rest of
                        // this method still builds the list.
                        SelectItem(item).ConfigureAwait(true);
                    }
                    else
                    {
                        try
                        {
                            // Only entries of the operation's centre are listed, without the null
                            // entry. If MergedMachinesCollection is null, the null-conditional
                            // chain hands null to the collection constructor, which throws, and
                            // the catch fills the list instead; it then holds only the null entry.
                            machineCollection = new ObservableCollection<INullViewItem>(MachineCenterRepository.MergedMachinesCollection?.Where(c => c.MachineCenter?.ID == OrderRepository.SelectedOperation.MachineCenterId).Cast<INullViewItem>());

                            if(MachineCenterRepository.SelectedMergedMachines != null)
                            {
                                // A machine chosen earlier under another centre is dropped so it
                                // isn't kept as the selection.
                                if (!machineCollection.Contains(MachineCenterRepository.SelectedMergedMachines))
                                {
                                    MachineCenterRepository.SelectedMergedMachines = null;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            //if all other fails can be selected without machinecenter because this operation has no machine
                            AddWholeCollectionOfSelectedMachine(machineCollection);
                        }
                    }
                }
                else
                {
                    if (OrderRepository.SelectedOperation.Machine != null)
                    {
                        // With no centre on the operation, only entries that have the same machine
                        // and no centre at all qualify.
                        var item = MachineCenterRepository.MergedMachinesCollection?.Where(c => c?.Machine != null).FirstOrDefault(c => c.Machine.ID == OrderRepository.SelectedOperation.Machine.ID && c?.MachineCenter == null);
                        SelectItem(item).ConfigureAwait(true);
                    }
                    else
                    {
                        // Neither centre nor machine is set, so every merged entry is offered.
                        AddWholeCollectionOfSelectedMachine(machineCollection);
                    }
                }
            }
            else
            {
                AddWholeCollectionOfSelectedMachine(machineCollection);
            }

            ViewList = new CollectionViewSource()
            {
                Source = machineCollection
            };
            TotalPages = CalculateTotalPages(machineCollection.Count);
            // Job states are looked up for the current user and operation over exactly the items
            // now listed.
            _jobService.GetJobStatesOnMachinesInOperation(_userRepository.SelectedUser.ID, OrderRepository.SelectedOperation.ID, machineCollection);
            CurrentPage = 1;
            ItemPerPage = 15;
            ViewList.Filter += View_Filter;
            PreviousPageEnabled = false;
            NextPageCommand.CanExecute(null);
            // Runs synchronously; the returned task is already complete.
            ApplyBrushes();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Copies every merged entry and always appends one NullViewItem at the end. It does this
        /// even when the merged collection is null, so the list never ends up empty.
        /// </summary>
        private void AddWholeCollectionOfSelectedMachine(ObservableCollection<INullViewItem> machineCollection)
        {
            if (MachineCenterRepository?.MergedMachinesCollection != null)
            {
                foreach (var item in MachineCenterRepository?.MergedMachinesCollection?.ToList())
                {
                    machineCollection.Add(item);
                }
            }
            machineCollection?.Add(new NullViewItem());
        }

        private Task ApplyBrushes()
        {
            // Entries without a centre form one group under a null key. Colours go to every merged
            // entry, not only the ones listed; with no merged collection there is nothing to colour.
            if (MachineCenterRepository.MergedMachinesCollection == null)
                return Task.CompletedTask;
            // GroupBy keeps groups in order of each centre's first appearance, so the colour a
            // centre gets depends on where its entries sit in the collection.
            var mergedItems = MachineCenterRepository.MergedMachinesCollection.GroupBy(c => c.MachineCenter?.ID);

            var count = 1;

            foreach (var itemsWithTheSameCenter in mergedItems)
            {

                // Colours cycle in threes by group position, starting at 1. For example, the
                // fourth group gives 4 % 3 = 1 and gets the first colour again, so each group
                // differs from the group next to it.
                if (count % 3 == 1)
                {
                    foreach (var item in itemsWithTheSameCenter)
                    {
                        item.Brush = ExtensionMethods.ToSolidColorBrush("#3C424F");
                    }
                }
                else if (count % 3 == 2)
                {
                    foreach (var item in itemsWithTheSameCenter)
                    {
                        item.Brush = ExtensionMethods.ToSolidColorBrush("#425680");
                    }
                }
                else if (count % 3 == 0)
                {
                    foreach (var item in itemsWithTheSameCenter)
                    {
                        item.Brush = ExtensionMethods.ToSolidColorBrush("#0F1013");
                    }
                }

                count++;
            }

            return Task.CompletedTask;
        }
    }
}
