using CommunityToolkit.Mvvm.DependencyInjection;
using Lorvomex.MF.Reports.Views.ViewModels.InventoryDCOD;
using System.Windows.Controls;

namespace Lorvomex.MF.Reports.Views.Views.InventoryDCOD
{
    /// <summary>
    /// Interaction logic for IssueChoiceSnView.xaml
    /// </summary>
    public partial class IssueChoiceSnView : UserControl
    {
        public IssueChoiceSnView()
        {
            IssueChoiceSnViewModel ViewModel = Ioc.Default.GetService<IssueChoiceSnViewModel>();

            // View is handed over before DataContext and InitializeComponent; the view model sizes
            // its tiles from this view and GridItem when it loads.
            ViewModel.View = this;
            //Ustawianie kontekstu
            this.DataContext = ViewModel;

            InitializeComponent();
        }
    }
}
