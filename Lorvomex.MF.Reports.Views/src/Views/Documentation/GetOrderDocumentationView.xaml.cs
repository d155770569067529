/*
 * Resolves GetOrderDocumentationViewModel from the Ioc container, gives it a reference to this
 * view and makes it the DataContext before InitializeComponent builds the bindings.
 */
using Lorvomex.MF.Reports.Views.ViewModels.Documentation;

namespace Lorvomex.MF.Reports.Views.Views.Documentation
{
    /// <summary>
    /// Interaction logic for GetOrderDocumentationView.xaml
    /// </summary>
    public partial class GetOrderDocumentationView
    {
        public GetOrderDocumentationView()
        {
            var vm = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<GetOrderDocumentationViewModel>();
            vm.View = this;
            DataContext = vm;
            InitializeComponent();
        }
    }
}
