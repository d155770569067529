/*
 * Drives the home screen. On load, it rebuilds four navigation buttons, closes the on-screen
 * keyboard and refreshes the machine-center repository with the centers plus the machines that
 * have no center. Each button carries the same NavigateCommand, with a view name as its parameter,
 * and Navigate hands that name to the navigation service's SetViewCommand. The user-operations
 * entry is resolved when it is clicked, to a grid or card view chosen by the settings service, so
 * a changed setting takes effect on the next click without rebuilding the buttons.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Sage.PL.Reports.Keyboard.Interfaces;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Models;
using Lorvomex.MF.Reports.Models.Machine;
using Lorvomex.MF.Reports.Models.Utils;
using Lorvomex.MF.Reports.Views.Views.Home;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Lorvomex.MF.Reports.Views.ViewModels.Home
{
    public class MainViewModel : ObservableObject
    {
        public MainView View;
        public ILanguageManager LanguageManager { get; }
        /// <summary>
        /// Backing field for Buttons. It starts as an empty collection, so SetButtons can Clear and
        /// Insert into it on the first load.
        /// </summary>
        private ObservableCollection<ButtonDescription> _buttons = new ObservableCollection<ButtonDescription>();


        private readonly IKeyboardServices _keyboardServices;
        private readonly IMachineCenterRepository _machineCenterRepository;
        private readonly ISettingsService _settingsService;
        private readonly INavigationService _navigationService;

        public MainViewModel(IKeyboardServices keyboardServices, INavigationService navigationService, IMachineCenterRepository machineCenterRepository, 
            ISettingsService settingsService, ILanguageManager languageManager)
        {
            LanguageManager = languageManager;
            _keyboardServices = keyboardServices;
            _machineCenterRepository = machineCenterRepository;
            _settingsService = settingsService;
            _navigationService = navigationService;

            LoadedCommand = new RelayCommand(Load);
            // The parameter is a nullable object because button parameters arrive untyped;
            // Navigate ignores anything that is not a string.
            NavigateCommand = new RelayCommand<object?>(Navigate);
        }

        public ICommand LoadedCommand { get; set; }
        public ICommand NavigateCommand { get; set; }

        public ObservableCollection<ButtonDescription> Buttons
        {
            get => _buttons;
            // Replacing the collection raises PropertyChanged so bindings pick up the new
            // instance. SetButtons instead changes the existing instance, which notifies through
            // the collection's own change events.
            set
            {
                _buttons = value;
                OnPropertyChanged(nameof(Buttons));
            }
        }

        /// <summary>
        /// Builds the buttons before touching the repository, so the menu is in place even when the
        /// machine data fails to load.
        /// </summary>
        private void Load()
        {
            SetButtons();
            _keyboardServices.CloseKeyboard();

            // If GetMachineCenters throws, MachineCenters keeps its old value. If a later call
            // throws, the new MachineCenters stays but the merged collection is not extended. In
            // either case the exception is dropped and the screen still shows its buttons.
            try
            {
                _machineCenterRepository.MachineCenters = _machineCenterRepository.GetMachineCenters();
                var machinesWithoutMachineCenter = _machineCenterRepository.GetMachinesWithoutMachineCenter();
                // Setting MachineCenters has just rebuilt the merged collection from the centers;
                // Concat adds the machines without a machine center to it.
                _machineCenterRepository.MergedMachinesCollection = new ObservableCollection<MergedMachines>(
                    _machineCenterRepository.MergedMachinesCollection.Concat(machinesWithoutMachineCenter));
            }
            catch (Exception)
            {
            }
        }

        private void Navigate(object? arg)
        {
            if (arg is string viewName)
            {
                // Only this name is remapped; every other string goes to the navigation service
                // unchanged.
                if(viewName == "UserOperationsView")
                {
                    // A setting other than Grid or Cards leaves viewName as "UserOperationsView",
                    // which is then passed on as is.
                    switch(_settingsService.GetSettingUserOperationsViewType())
                    {
                        case UserOperationsViewType.Grid:
                            viewName = "GridUserOperationsView";
                            break;
                        case UserOperationsViewType.Cards:
                            viewName = "CardsUserOperationsView";
                            break;
                    }
                }

                _navigationService.SetViewCommand.Execute(viewName);
            }
        }

        /// <summary>
        /// Clearing first keeps repeated loads from duplicating buttons. Inserting at indices 0 to
        /// 3 into the emptied collection gives the order work card, inventory operations,
        /// documentation, own operations. Captions are read from LanguageManager at this moment, so
        /// a language change shows up on the next load.
        /// </summary>
        private void SetButtons()
        {
            Buttons.Clear();

            Buttons.Insert(0, new ButtonDescription
            {
                Caption = LanguageManager.MainManager.WorkCard,
                VectorIconPath = "M10,14H2c-0.5,0-1-0.4-1-1V1c0-0.6,0.4-1,1-1h9c0.5,0,1,0.4,1,1v5.2c-1.2,0.4-2,1.5-2,2.8    c0,0.8,0.3,1.5,0.8,2c-0.5,0.5-0.8,1.2-0.8,2V14z M3,2v1h7V2H3z M3,6v1h4V6H3z M8,4v1h2V4H8z M3,4v1h4V4H3z M13,11    c-1.1,0-2-0.9-2-2s0.9-2,2-2s2,0.9,2,2S14.1,11,13,11z M11,13c0-1.1,0.9-2,2-2c1.1,0,2,0.9,2,2v3h-4V13z",
                Command = NavigateCommand,
                CommandParameter = "GetOrderView"
            });
            Buttons.Insert(1, new ButtonDescription
            {
                Caption = LanguageManager.MainManager.InventoryOperations,
                VectorIconPath = "M0,9c0-0.5,0.4-1,1-1h5c0.6,0,1,0.5,1,1v4c0,0.5-0.4,1-1,1H1c-0.6,0-1-0.5-1-1V9z M4,1  c0-0.6,0.5-1,1-1h6c0.6,0,1,0.4,1,1v5c0,0.6-0.5,1-1,1H5C4.4,7,4,6.6,4,6V1z M9,9c0-0.5,0.4-1,1-1h5c0.6,0,1,0.5,1,1v4  c0,0.5-0.4,1-1,1h-5c-0.6,0-1-0.5-1-1V9z M2.5,9v2l1-0.5l1,0.5V9H2.5z M11.5,9v2l1-0.5l1,0.5V9H11.5z M7,1v2l1-0.5L9,3V1H7z M0,15  h16v1H0V15z",
                Command = NavigateCommand,
                CommandParameter = "GetOrderBomView"
            });
            Buttons.Insert(2, new ButtonDescription
            {
                Caption = LanguageManager.MainManager.Documentation,
                VectorIconPath = "M0,1c0-0.6,0.4-1,1-1h2c0.6,0,1,0.5,1,1v10c0,0.6-0.4,1-1,1H1c-0.6,0-1-0.5-1-1V1z M5,1  c0-0.6,0.4-1,1-1h2c0.6,0,1,0.5,1,1v10c0,0.6-0.4,1-1,1H6c-0.6,0-1-0.5-1-1V1z M1,2v1h2V2H1z M6,2v1h2V2H6z M9.2,4  C9,3.4,9.2,2.9,9.7,2.7l1.8-0.7c0.5-0.2,1.1,0,1.3,0.5l3,7.4c0.2,0.5,0,1.1-0.6,1.3l-1.8,0.7c-0.5,0.2-1.1,0-1.3-0.5L9.2,4z   M10.5,4.5l0.4,0.9l1.9-0.7l-0.4-0.9L10.5,4.5z",
                Command = NavigateCommand,
                CommandParameter = "GetOrderDocumentationView"
            });
            // Passes the generic name, which Navigate maps to the grid or card view when the
            // button is clicked.
            Buttons.Insert(3, new ButtonDescription
            {
                Caption = LanguageManager.MainManager.OwnOperations,
                VectorIconPath = "M0,2c0-0.6,0.4-1,1-1h2v1c0,0.6,0.5,1,1,1h4c0.5,0,1-0.4,1-1V1h2c0.6,0,1,0.4,1,1v13c0,0.6-0.5,1-1,1  H1c-0.6,0-1-0.4-1-1V2z M4,0.5C4,0.2,4.2,0,4.5,0h3C7.8,0,8,0.2,8,0.5v1C8,1.8,7.8,2,7.5,2h-3C4.2,2,4,1.8,4,1.5V0.5z M8.2,5l-3,3  L3.8,6.5L3,7.2l2.2,2.2L9,5.8L8.2,5z M8.2,9l-3,3l-1.5-1.5L3,11.2l2.2,2.2L9,9.8L8.2,9z",
                Command = NavigateCommand,
                CommandParameter = "UserOperationsView"
            });
        }
    }
}
