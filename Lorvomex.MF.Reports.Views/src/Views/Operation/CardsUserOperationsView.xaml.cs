/*
 * Resolves the view model from Ioc.Default, gives it a reference to this control through View, and
 * makes it the DataContext before the XAML is built.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Lorvomex.MF.Reports.Views.ViewModels.Operation;
using System.Windows;
using System.Windows.Controls;

namespace Lorvomex.MF.Reports.Views.Views.Operation
{
    /// <summary>
    /// Interaction logic for CardsUserOperationsView.xaml
    /// </summary>
    public partial class CardsUserOperationsView : UserControl
    {
        public CardsUserOperationsView()
        {
            CardsUserOperationsViewModel ViewModel = Ioc.Default.GetService<CardsUserOperationsViewModel>();

            ViewModel.View = this;
            //Ustawianie kontekstu
            this.DataContext = ViewModel;
            // This runs last so that XAML bindings find the DataContext already set when the
            // elements are created.
            InitializeComponent();
        }
    }
}
