/*
 * Gets its view model from Ioc.Default, passes it this control through View and sets it as
 * DataContext before the XAML loads.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Lorvomex.MF.Reports.Views.ViewModels.Inventory.Other;
using System.Windows.Controls;

namespace Lorvomex.MF.Reports.Views.Views.Inventory.Other
{
    /// <summary>
    /// Interaction logic for IncomeDocumentToCorrectSelectionView.xaml
    /// </summary>
    public partial class IncomeDocumentToCorrectSelectionView : UserControl
    {
        public IncomeDocumentToCorrectSelectionView()
        {
            IncomeDocumentToCorrectSelectionViewModel ViewModel = Ioc.Default.GetService<IncomeDocumentToCorrectSelectionViewModel>();

            // Named controls stay null until InitializeComponent below, so View offers none of
            // them yet.
            ViewModel.View = this;
            //Ustawianie kontekstu
            this.DataContext = ViewModel;

            InitializeComponent();
        }
    }
}
