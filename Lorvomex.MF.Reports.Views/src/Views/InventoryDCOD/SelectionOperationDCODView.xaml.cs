/*
 * Takes a view model from Ioc.Default, hands it this control and makes it the DataContext before
 * the XAML is built.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Lorvomex.MF.Reports.Views.ViewModels.InventoryDCOD;
using System.Windows.Controls;

namespace Lorvomex.MF.Reports.Views.Views.InventoryDCOD
{
    /// <summary>
    /// Interaction logic for SelectionOperationDCODView.xaml
    /// </summary>
    public partial class SelectionOperationDCODView : UserControl
    {
        public SelectionOperationDCODView()
        {
            SelectionOperationDCODViewModel ViewModel = Ioc.Default.GetService<SelectionOperationDCODViewModel>();

            // Named controls are still null here, as InitializeComponent has not run.
            ViewModel.View = this;
            //Ustawianie kontekstu
            this.DataContext = ViewModel;

            InitializeComponent();
        }
    }
}
