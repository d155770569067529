/*
 * Starts the application by registering services, repositories and view models as singletons in
 * the CommunityToolkit Ioc container, then opening the shell on the login view. Because every
 * registration is a singleton, the selected user, order, operation and machine held by the
 * repositories are shared by every service and screen that receives them. Because of that, each
 * view model also keeps its state between visits to its screen. OnStartup must configure
 * Ioc.Default before it asks for the navigation service, since that lookup goes through the
 * container.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Markup;
using AutoMapper;
using CommunityToolkit.Mvvm.DependencyInjection;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Core.Services;
using Lorvomex.MF.Reports.Interface.IData;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Interface.IViewModel;
using Lorvomex.MF.Reports.Repository;
using Lorvomex.MF.Reports.Repository.ObsoleteRepository;
using Lorvomex.MF.Reports.Services;
using Lorvomex.MF.Reports.Services.AutoMapper;
using Lorvomex.MF.Reports.Views.ViewModels.Documentation;
using Lorvomex.MF.Reports.Views.ViewModels.Home;
using Lorvomex.MF.Reports.Views.ViewModels.Login;
using Lorvomex.MF.Reports.Views.ViewModels.Operation;
using Lorvomex.MF.Reports.Views.ViewModels.Selection;
using Lorvomex.MF.Reports.Views.ViewModels.Shell;
using Lorvomex.MF.Reports.Views.ViewModels.WorkCard;
using Lorvomex.MF.Reports.Views.Views;
using Microsoft.Extensions.DependencyInjection;
using Sage.PL.Reports.DialogBox.Services;
using Sage.PL.Reports.Keyboard.Interfaces;
using Sage.PL.Reports.Keyboard.Services;
using Sage.PL.Reports.Services.Interfaces.Printing;
using Sage.PL.Reports.Services.Interfaces.Views;
using Sage.PL.Reports.Services.Services.Printing;
using Sage.PL.Reports.Services.Services.Views;
using Inventory = Lorvomex.MF.Reports.Views.ViewModels.Inventory;
using InventoryDCOD = Lorvomex.MF.Reports.Views.ViewModels.InventoryDCOD;

namespace Lorvomex.MF.Reports.Views
{
    /// <summary>
    /// Starts the panel: creates every service, repository and view model once (they keep the
    /// worker's choices), then shows the shell on the login screen.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // The base startup runs first, before the panel's own setup.
            base.OnStartup(e);
            // Bound numbers convert with the current culture (a decimal comma on the panel), not en-US.
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
                new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
            // Ioc.Default accepts a provider only once; a second call throws.
            Ioc.Default.ConfigureServices(CreateServices());

            MainWindow = new ShellView();
            // The view named LoginView is set before Show, so the window first appears with the
            // login screen in place.
            Ioc.Default.GetRequiredService<INavigationService>().SetViewCommand.Execute("LoginView");
            MainWindow.Show();
        }

        /// <summary>
        /// The container creates singletons on first request, not here. The one exception is the
        /// mapper, which is built now from MappingProfile and registered as IMapper, the type
        /// ReportServices receives.
        /// </summary>
        private static ServiceProvider CreateServices()
        {
            // Types registered without an interface, such as LoginViewModel, are resolved by their
            // class, and those with one only by that interface. The Inventory and InventoryDCOD
            // aliases separate the view models that share a name, such as IssueInventoryViewModel,
            // so each one is its own singleton.
            return new ServiceCollection()
                // Screen infrastructure
                .AddSingleton<ILanguageManager, LanguageManager>()
                .AddSingleton<IDialogService, DialogService>()
                .AddSingleton<IKeyboardServices, KeyboardServices>()
                .AddSingleton<INumericKeyboardServices, NumericKeyboardServices>()
                .AddSingleton<IViewsLocator, ViewsLocator>()
                .AddSingleton<INavigationService, NavigationService>()
                // Data
                .AddSingleton(new MapperConfiguration(c => c.AddProfile<MappingProfile>()).CreateMapper())
                .AddSingleton<IUnitOfWork, UnitOfWork>()
                .AddSingleton<IDatabaseRepository, DatabaseRepository>()
                .AddSingleton<IUserRepository, UserRepository>()
                .AddSingleton<IMachineCenterRepository, MachineCenterRepository>()
                .AddSingleton<IOrderRepository, OrderRepository>()
                .AddSingleton<IBomRepository, BomRepository>()
                .AddSingleton<IProductsRepository, ProductsRepository>()
                // Services
                .AddSingleton<ILoginService, LoginService>()
                .AddSingleton<ISettingsService, SettingsService>()
                .AddSingleton<IInventoryService, InventoryService>()
                .AddSingleton<IOrderBomServices, OrderBomServices>()
                .AddSingleton<IUserPermissionService, UserPermissionService>()
                .AddSingleton<IWorkerNotesService, WorkerNotesService>()
                .AddSingleton<IOrderService, OrderService>()
                .AddSingleton<IJobService, JobService>()
                .AddSingleton<IReportServices, ReportServices>()
                .AddSingleton<IBomService, BomService>()
                .AddSingleton<ICleanerService, CleanerService>()
                .AddSingleton<IBarCodesService, BarCodesService>()
                .AddSingleton<IDocumentService, DocumentService>()
                .AddSingleton<IProductLabelPrintingService, ProductLabelPrintingService>()
                .AddSingleton<IPmfViewRegistry, PmfViewRegistry>()
                // View models
                .AddSingleton<IShellViewModel, ShellViewModel>()
                .AddSingleton<LoginViewModel>()
                .AddSingleton<MainViewModel>()
                .AddSingleton<ISelectionViewModel, SelectionViewModel>()
                .AddSingleton<GetOrderViewModel>()
                .AddSingleton<WorkCardViewModel>()
                .AddSingleton<WorkCardSelectionViewModel>()
                .AddSingleton<StartedOperationViewModel>()
                .AddSingleton<SummaryViewModel>()
                .AddSingleton<OperationHistoryViewModel>()
                .AddSingleton<GridUserOperationsViewModel>()
                .AddSingleton<CardsUserOperationsViewModel>()
                .AddSingleton<Inventory.GetOrderBomViewModel>()
                .AddSingleton<Inventory.BomTableViewModel>()
                .AddSingleton<Inventory.IssueInventoryViewModel>()
                .AddSingleton<Inventory.IssueCorrectionInventoryViewModel>()
                .AddSingleton<Inventory.IncomeInventoryViewModel>()
                .AddSingleton<Inventory.IncomeCorrectionInventoryViewModel>()
                .AddSingleton<Inventory.IncomeInventoryTrashViewModel>()
                .AddSingleton<Inventory.Other.AddProductViewModel>()
                .AddSingleton<Inventory.Other.IncomeDocumentToCorrectSelectionViewModel>()
                .AddSingleton<Inventory.Other.IncomeDocumentToPrintSelectionViewModel>()
                .AddSingleton<InventoryDCOD.IssueChoiceSnViewModel>()
                .AddSingleton<InventoryDCOD.IncomeChoiceSnViewModel>()
                .AddSingleton<InventoryDCOD.SelectionOperationDCODViewModel>()
                .AddSingleton<InventoryDCOD.IssueInventoryViewModel>()
                .AddSingleton<InventoryDCOD.IssueCorrectionInventoryViewModel>()
                .AddSingleton<InventoryDCOD.IncomeInventoryViewModel>()
                .AddSingleton<InventoryDCOD.IncomeCorrectionInventoryViewModel>()
                .AddSingleton<InventoryDCOD.ScannerBomViewModel>()
                .AddSingleton<InventoryDCOD.PreviewIssueInventoryDocumentViewModel>()
                .AddSingleton<InventoryDCOD.Other.SerialNumberToPrintSelectionViewModel>()
                .AddSingleton<GetOrderDocumentationViewModel>()
                .AddSingleton<DocumentationViewModel>()
                .BuildServiceProvider();
        }
    }
}
