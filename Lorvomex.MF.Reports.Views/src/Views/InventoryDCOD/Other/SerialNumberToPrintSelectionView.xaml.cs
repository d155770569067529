/*
 * Gets a view model from Ioc.Default, gives it this control through View and binds the XAML to it
 * as DataContext.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Lorvomex.MF.Reports.Views.ViewModels.InventoryDCOD.Other;
using System.Windows.Controls;

namespace Lorvomex.MF.Reports.Views.Views.InventoryDCOD.Other
{
    /// <summary>
    /// Interaction logic for SerialNumberToPrintSelectionView.xaml
    /// </summary>
    public partial class SerialNumberToPrintSelectionView : UserControl
    {
        public SerialNumberToPrintSelectionView()
        {
            // The view model must be registered in Ioc.Default; a null result makes the View
            // assignment throw.
            SerialNumberToPrintSelectionViewModel ViewModel = Ioc.Default.GetService<SerialNumberToPrintSelectionViewModel>();

            ViewModel.View = this;
            //Ustawianie kontekstu
            this.DataContext = ViewModel;

            InitializeComponent();
        }
    }
}
