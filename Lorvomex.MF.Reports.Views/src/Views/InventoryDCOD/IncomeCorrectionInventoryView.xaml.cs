using CommunityToolkit.Mvvm.DependencyInjection;
using Lorvomex.MF.Reports.Views.ViewModels.InventoryDCOD;
using System.Windows.Controls;

namespace Lorvomex.MF.Reports.Views.Views.InventoryDCOD
{
    /// <summary>
    /// Interaction logic for IncomeCorrectionInventoryView.xaml
    /// </summary>
    public partial class IncomeCorrectionInventoryView : UserControl
    {
        public IncomeCorrectionInventoryView()
        {
            IncomeCorrectionInventoryViewModel ViewModel = Ioc.Default.GetService<IncomeCorrectionInventoryViewModel>();

            // View is handed over before DataContext and InitializeComponent; the view model reads
            // GridItem_Right and TB_IncomeQuantity from it.
            ViewModel.View = this;
            //Ustawianie kontekstu
            this.DataContext = ViewModel;

            InitializeComponent();
        }
    }
}
