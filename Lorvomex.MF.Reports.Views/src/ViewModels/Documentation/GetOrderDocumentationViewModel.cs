/*
 * Lets the user pick one of three documentation kinds (receipt, order or operation template) and
 * opens the documentation screen for it. The toggle command carries the pressed kind, which is
 * stored in DocumentationTypeToggled. CanExecute then checks that the order repository has a
 * selected order (for receipt and order) or a selected operation (for operation template), and
 * sets ButtonEnabler to match. Only when that check passes are the three boolean flags set so that
 * exactly one is true. ShowDocumentation then tells the document service which kind to load,
 * navigates there and closes the keyboard.
 */
using Sage.PL.Reports.Keyboard.Interfaces;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using System.Windows.Input;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Views.BaseViewModels;
using Lorvomex.MF.Reports.Views.Views.Documentation;
using CommunityToolkit.Mvvm.Input;
using Lorvomex.MF.Reports.Models;

namespace Lorvomex.MF.Reports.Views.ViewModels.Documentation
{
    public class GetOrderDocumentationViewModel : GetOrderViewModelBase
    {
        readonly IDocumentService _documentService;
        readonly INavigationService _navigationService;
        readonly IKeyboardServices _keyboardServices;

        public GetOrderDocumentationView View;

        private object _buttonEnabler;
        /// <summary>
        /// The kind currently held. Toggle writes it before CanExecute reads it, and
        /// ShowDocumentation maps it to a GetDocumentationFor value.
        /// </summary>
        private DocumentationTypeToggled _documentationTypeToggled;
        private bool? _receiptToggled = false;
        private bool? _orderToggled = false;
        /// <summary>
        /// Unlike the other two flags, this one starts as null rather than false and stays so until
        /// a successful toggle sets it.
        /// </summary>
        private bool? _operationToggled;

        /// <summary>
        /// The navigation and keyboard services go to the base class and are also kept here,
        /// because ShowDocumentation uses both directly.
        /// </summary>
        public GetOrderDocumentationViewModel(IDocumentService documentService, ICleanerService cleanerService, IOrderService orderService, INavigationService navigationService, IReportServices reportServices, INumericKeyboardServices numericKeyboardServices, IKeyboardServices keyboardServices, IOrderRepository orderRepository, ILanguageManager languageManager, IUserRepository userRepository) : base(cleanerService, orderService, navigationService, reportServices, numericKeyboardServices, keyboardServices, orderRepository, languageManager, userRepository)
        {
            _documentService = documentService;
            _navigationService = navigationService;
            _keyboardServices = keyboardServices;

            LoadedCommand = new RelayCommand(Loaded);
            UnloadedCommand = new RelayCommand(Unloaded);
            ShowDocumentationCommand = new RelayCommand(ShowDocumentation);
            ToggleCommand = new RelayCommand<object>(Toggle);
        }

        public ICommand LoadedCommand { get; set; }
        public ICommand UnloadedCommand { get; set; }
        public IKeyboardServices KeyboardServices => _keyboardServices;
        public ICommand ShowDocumentationCommand { get; set; }
        public ICommand ToggleCommand { get; set; }

        /// <summary>
        /// Set to a new object when CanExecute finds the needed selection and to null when it does
        /// not, so a non-null value marks a usable choice.
        /// </summary>
        public object ButtonEnabler
        {
            get { return _buttonEnabler; }
            set { _buttonEnabler = value;
                OnPropertyChanged("ButtonEnabler");
            }
        }

        public DocumentationTypeToggled DocumentationTypeToggled
        {
            get { return _documentationTypeToggled; }
            set
            {
                _documentationTypeToggled = value;
                OnPropertyChanged("DocumentationTypeToggled");
            }
        }

        public bool? ReceiptToggled
        {
            get { return _receiptToggled; }
            set { _receiptToggled = value;
                OnPropertyChanged("ReceiptToggled");
            }
        }

        public bool? OrderToggled
        {
            get { return _orderToggled; }
            set { _orderToggled = value;
                OnPropertyChanged("OrderToggled");
            }
        }

        public bool? OperationToggled
        {
            get { return _operationToggled; }
            set
            {
                _operationToggled = value;
                OnPropertyChanged("OperationToggled");
            }
        }

        /// <summary>
        /// Loaded and Unloaded only forward to the base class; the commands built in the
        /// constructor wrap these private methods.
        /// </summary>
        private void Loaded()
        {
            base.Loaded();
        }

        private void Unloaded()
        {
            base.Unloaded();
        }

        /// <summary>
        /// Uses the held kind both to set the document service's target and to decide whether to
        /// navigate. The keyboard is closed in every case, even when nothing opens.
        /// </summary>
        private void ShowDocumentation()
        {
            switch (DocumentationTypeToggled)
            {
                case DocumentationTypeToggled.ReceiptToggled:
                    _documentService.SetGetDocumentationFor(GetDocumentationFor.Receipt);
                    break;
                case DocumentationTypeToggled.OrderToggled:
                    _documentService.SetGetDocumentationFor(GetDocumentationFor.Order);
                    break;
                case DocumentationTypeToggled.OperationToggled:
                    _documentService.SetGetDocumentationFor(GetDocumentationFor.OperationTemplate);
                    break;
                default:
                    break;
            }

            // With None, the service keeps whatever target it had before and no navigation
            // happens.
            if (DocumentationTypeToggled != DocumentationTypeToggled.None)
                _navigationService.GoToDocumentation(_documentService.GetDocumentationForValue(), false);

            _keyboardServices.CloseKeyboard();
        }


        private void Toggle(object arg)
        {
            DocumentationTypeToggled toggle;

            // CanExecute checks the toggle held, so the pressed one is held first.
            if (arg is DocumentationTypeToggled pressed)
                DocumentationTypeToggled = pressed == DocumentationTypeToggled.None ? DocumentationTypeToggled.ReceiptToggled : pressed;
            // When the check fails, the held kind stays at the pressed value, while the three
            // flags keep their earlier values and nothing is shown.
            if (arg != null && arg is DocumentationTypeToggled && CanExecute())
            {
                toggle = (DocumentationTypeToggled)arg;

                // toggle is the raw argument, so None still arrives here and is grouped with
                // ReceiptToggled, matching the mapping above.
                switch (toggle)
                {
                    case DocumentationTypeToggled.ReceiptToggled:
                    case DocumentationTypeToggled.None:
                        TogglePressed(receiptToggled: true);
                        DocumentationTypeToggled = DocumentationTypeToggled.ReceiptToggled;
                        break;
                    case DocumentationTypeToggled.OrderToggled:
                        TogglePressed(orderToggled: true);
                        DocumentationTypeToggled = DocumentationTypeToggled.OrderToggled;
                        break;
                    case DocumentationTypeToggled.OperationToggled:
                        TogglePressed(operationToggled: true);
                        DocumentationTypeToggled = DocumentationTypeToggled.OperationToggled;
                        break;
                }
                ShowDocumentation();
            }
        }

        /// <summary>
        /// For example, if an order is selected but no operation, pressing OrderToggled returns
        /// true with ButtonEnabler set, while pressing OperationToggled returns false with
        /// ButtonEnabler null.
        /// </summary>
        private bool CanExecute()
        {
            switch (DocumentationTypeToggled)
            {
                case DocumentationTypeToggled.ReceiptToggled:
                case DocumentationTypeToggled.OrderToggled:
                    if (OrderRepository.SelectedOrder != null)
                    {
                        ButtonEnabler = new object();
                        return true;
                    }
                    break;
                case DocumentationTypeToggled.OperationToggled:
                    if (OrderRepository.SelectedOperation != null)
                    {
                        ButtonEnabler = new object();
                        return true;
                    }
                    break;
                case DocumentationTypeToggled.None:
                    ButtonEnabler = null;
                    return false;
            }

            ButtonEnabler = null;
            return false;
        }

        /// <summary>
        /// Each flag defaults to false, so naming one as true clears the others. For example,
        /// TogglePressed(orderToggled: true) leaves Order true, Receipt false and Operation false.
        /// </summary>
        private void TogglePressed(bool? orderToggled = false, bool? receiptToggled = false, bool? operationToggled = false)
        {
            OrderToggled = orderToggled;
            ReceiptToggled = receiptToggled;
            OperationToggled = operationToggled;
        }
    }
}
