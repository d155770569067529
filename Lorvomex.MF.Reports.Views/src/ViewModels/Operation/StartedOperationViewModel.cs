/*
 * Backs the screen for a started operation, where the user enters good and bad quantities as text.
 * The setters strip whitespace, turn commas into dots and parse into doubles, with 0 when parsing
 * fails. Stop and Finish both pass ValidatedQuantity and then CanExecute before calling
 * StopOperation, with false to stop and true to finish. On success they go to SummaryView;
 * otherwise they show the returned message. Loading clears both fields, hides the shell's top-bar
 * button and shows or collapses quantity entry according to a setting.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using Sage.PL.Reports.Keyboard.Interfaces;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Interface.IViewModel;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

// StartedOperationView - prezentuje informacje o rozpoczętej operacji.
namespace Lorvomex.MF.Reports.Views.ViewModels.Operation
{
    public class StartedOperationViewModel : ObservableObject
    {
        #region Common

        // Indeks widoku.
        public Views.Operation.StartedOperationView View;

        // Serwis zleceń.
        private readonly IReportServices _reportServices;

        // Serwis nawigacji.
        private readonly INavigationService _navigationService;

        // Serwis dialogów.
        private readonly IDialogService _dialogService;

        // Serwis ustawień.
        private readonly ISettingsService _settingsService;

        // Repozytorium zleceń.
        public IOrderRepository OrderRepository { get; }

        // Repozytorium użytkowników.
        public IUserRepository UserRepository { get; }

        // Klawiatura.
        public INumericKeyboardServices NumericKeyboardServices { get; }

        // Repozytorium maszyn i centrów maszynowych.
        public IMachineCenterRepository MachineCenterRepository { get; }

        // Język.
        public ILanguageManager LanguageManager { get; }

        public StartedOperationViewModel(
            IOrderRepository orderRepository,
            IReportServices reportServices,
            IUserRepository userRepository,
            INumericKeyboardServices numericKeyboardServices,

            INavigationService navigationService,
            IDialogService dialogService,
            IMachineCenterRepository machineCenterRepository,
            ILanguageManager languageManager,
            ISettingsService settingsService)
        {
            _reportServices = reportServices;
            _navigationService = navigationService;
            _dialogService = dialogService;

            OrderRepository = orderRepository;
            UserRepository = userRepository;
            NumericKeyboardServices = numericKeyboardServices;
            MachineCenterRepository = machineCenterRepository;
            LanguageManager = languageManager;
            _settingsService = settingsService;


            // Stop and Finish differ only in the flag they pass to StopOperation.
            LoadedCommand = new RelayCommand(Loaded);
            UnloadedCommand = new RelayCommand(Unloaded);
            StopCommand = new RelayCommand(Stop);
            FinishCommand = new RelayCommand(Finish);
        }

        // Obsługa zdarzeń widoku.

        public ICommand LoadedCommand { get; set; }
        public ICommand UnloadedCommand { get; set; }
        public ICommand StopCommand { get; set; }
        public ICommand FinishCommand { get; set; }

        // Mini-keyboard is avaible when Setting will be disable.
        private Visibility _isAvailableDataEntry { get; set; }
        /// <summary>
        /// Collapsed when the setting to hide good and bad quantity fields is on, and Visible
        /// otherwise.
        /// </summary>
        public Visibility IsAvailableDataEntry
        {
            get => _isAvailableDataEntry;
            set
            {
                _isAvailableDataEntry = value;
                OnPropertyChanged("IsAvailableDataEntry");
            }
        }

        // Załadowanie.
        private void Loaded()
        {
            // Czyścimy pola do wprowadzenia dobrych i złych ilości.
            QtyMakedString = string.Empty;
            // Setting empty strings through the setters also resets both parsed quantities to 0,
            // because an empty string fails TryParse.
            QtyRottenString = string.Empty;

            IShellViewModel shell = Ioc.Default.GetService<IShellViewModel>();

            // The button is only hidden here, not removed; the grid screen's Unloaded is the one
            // that sets it to null.
            if (shell.ExtraButtonOnTopBar != null)
                shell.ExtraButtonOnTopBar.Visibility = Visibility.Hidden;

            //Check setting from settings service.
            if (_settingsService.GetSettingHideGoodAndBadQuantityFields())
                IsAvailableDataEntry = Visibility.Collapsed;
            else
                IsAvailableDataEntry = Visibility.Visible;
        }

        // Przed odładowaniem.
        private void Unloaded()
        {

        }

        // Zatrzymaj operację.
        private void Stop()
        {
            if (ValidatedQuantity())
            {
                if (CanExecute())
                {
                    // Item1 reports success and Item2 holds the message shown when it fails.
                    var result = _reportServices.StopOperation(false, _qtyMaked, _qtyRotten);

                    if (result.Item1)
                        _navigationService.SetViewCommand.Execute("SummaryView");
                    else
                        _dialogService.ShowMessage(result.Item2);
                }
            }

        }

        // Zakończ operację.
        private void Finish()
        {
            if (ValidatedQuantity())
            {
                if (CanExecute())
                {
                    Tuple<bool, string> confirm = _reportServices.StopOperation(true, _qtyMaked, _qtyRotten);

                    if (confirm.Item1)
                        _navigationService.SetViewCommand.Execute("SummaryView");
                    else
                        _dialogService.ShowMessage(confirm.Item2);
                }
            }
        }

        /// <summary>
        /// Negative quantities block the call with no message. For example, bad "-1" and good "-2"
        /// pass validation because neither is 0, and then stop here without any message.
        /// </summary>
        private bool CanExecute()
        {
            if (_qtyMaked < 0 || _qtyRotten < 0)
                return false;
            else
                return true;
        }
        #endregion

        private string _qtyMakedString;
        private string _qtyRottenString;

        // Ilość dobra.
        public string QtyMakedString
        {
            get => _qtyMakedString;
            set
            {
                // Example: "1 234,5" becomes "1234.5", which parses to 1234.5. Unparsable text
                // such as "abc" is kept for display but counts as 0.
                value = Regex.Replace(value, @"\s+", "");
                value = value.Replace(',', '.');
                _qtyMakedString = value;

                // Parsing uses the invariant culture, so after the comma swap only a dot acts as
                // the decimal separator.
                if (double.TryParse(_qtyMakedString, NumberStyles.Any, CultureInfo.InvariantCulture, out double temp))
                {
                    _qtyMaked = temp;
                }
                else
                {
                    _qtyMaked = 0;
                }

                OnPropertyChanged("QtyMakedString");
            }
        }

        // Ilość zła.
        public string QtyRottenString
        {
            get => _qtyRottenString;
            set
            {
                value = Regex.Replace(value, @"\s+", "");
                value = value.Replace(',', '.');
                _qtyRottenString = value;

                if (double.TryParse(_qtyRottenString, NumberStyles.Any, CultureInfo.InvariantCulture, out double temp))
                {
                    _qtyRotten = temp;
                }
                else
                {
                    _qtyRotten = 0;
                }

                OnPropertyChanged("QtyRottenString");
            }
        }

        private double _qtyMaked;
        private double _qtyRotten;

        /// <summary>
        /// When the setting does not require quantities this always returns true. Otherwise at
        /// least one non-blank field must parse above 0: good "5" with bad blank passes; good "0"
        /// with bad blank is refused with a message.
        /// </summary>
        private bool ValidatedQuantity()
        {
            if (_settingsService.GetSettingRequireGoodOrBadQuantity())
            {
                var qtyMakedCanValidated = true;
                var qtyRottenCanValidated = true;

                // A field that is null, empty or whitespace counts as not filled in.
                if (((QtyMakedString is null) || (QtyMakedString == string.Empty) || (QtyMakedString == "") || (QtyMakedString.Trim() == "")))
                    qtyMakedCanValidated = false;

                if (((QtyRottenString == null) || (QtyRottenString == string.Empty) || (QtyRottenString == "") || (QtyRottenString.Trim() == "")))
                    qtyRottenCanValidated = false;

                if (!qtyMakedCanValidated && !qtyRottenCanValidated)
                {
                    _dialogService.ShowMessage(LanguageManager.CommonManager.TheAmountOfGoodOrTheAmountOfBadMustBeReplenished);
                    return false;
                }

                if (qtyMakedCanValidated)
                {
                    if (_qtyMaked > 0)
                        return true;
                }

                if (qtyRottenCanValidated)
                {
                    if (_qtyRotten > 0)
                        return true;
                }

                // Reached only when no filled field is above 0. A 0 in either quantity, including
                // a blank or unparsable field, shows the message; two negative values fall through
                // to true.
                if (_qtyMaked == 0 || _qtyRotten == 0)
                {
                    _dialogService.ShowMessage(LanguageManager.CommonManager.TheAmountOfGoodOrTheAmountOfBadMustBeReplenished);
                    return false;
                }
            }
            return true;
        }
    }
}
