/*
 * Attaches a view model from Ioc.Default, storing this control in its View and making it the
 * DataContext the XAML binds to.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Lorvomex.MF.Reports.Views.ViewModels.Inventory.Other;
using System.Windows.Controls;

namespace Lorvomex.MF.Reports.Views.Views.Inventory.Other
{
    /// <summary>
    /// Interaction logic for IncomeDocumentToPrintSelectionView.xaml
    /// </summary>
    public partial class IncomeDocumentToPrintSelectionView : UserControl
    {
        public IncomeDocumentToPrintSelectionView()
        {
            IncomeDocumentToPrintSelectionViewModel ViewModel = Ioc.Default.GetService<IncomeDocumentToPrintSelectionViewModel>();

            ViewModel.View = this;
            //Ustawianie kontekstu
            this.DataContext = ViewModel;

            // Runs after DataContext is set, so bindings created here find the view model at once.
            InitializeComponent();
        }
    }
}
