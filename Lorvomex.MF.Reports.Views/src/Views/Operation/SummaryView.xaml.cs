/*
 * Creates the summary view: SummaryViewModel comes from Ioc.Default, gets this control as View,
 * and becomes the DataContext before InitializeComponent so XAML bindings see it.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Lorvomex.MF.Reports.Views.ViewModels.Operation;
using System.Windows;
using System.Windows.Controls;

namespace Lorvomex.MF.Reports.Views.Views.Operation
{
    /// <summary>
    /// Interaction logic for SummaryView.xaml
    /// </summary>
    public partial class SummaryView : UserControl
    {
        public SummaryView()
        {
            SummaryViewModel ViewModel = Ioc.Default.GetService<SummaryViewModel>();

            ViewModel.View = this;
            //Ustawianie kontekstu
            this.DataContext = ViewModel;
            InitializeComponent();
        }
    }
}
