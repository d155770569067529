/*
 * Creates the operation history view: the view model comes from Ioc.Default, gets this control as
 * View, and is set as DataContext ahead of InitializeComponent so bindings resolve on load.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Lorvomex.MF.Reports.Views.ViewModels.Operation;
using System.Windows;
using System.Windows.Controls;

namespace Lorvomex.MF.Reports.Views.Views.Operation
{
    /// <summary>
    /// Interaction logic for OperationHistoryView.xaml
    /// </summary>
    public partial class OperationHistoryView : UserControl
    {
        public OperationHistoryView()
        {
            OperationHistoryViewModel ViewModel = Ioc.Default.GetService<OperationHistoryViewModel>();

            ViewModel.View = this;
            //Ustawianie kontekstu
            this.DataContext = ViewModel;
            InitializeComponent();
        }
    }
}
