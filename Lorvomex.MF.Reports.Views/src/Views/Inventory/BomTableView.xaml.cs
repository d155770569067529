/*
 * Resolves BomTableViewModel from the Ioc container, stores this view in its View field and sets
 * it as data context before InitializeComponent, so bindings in the XAML resolve against it.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Lorvomex.MF.Reports.Views.ViewModels.Inventory;
using System.Windows.Controls;

namespace Lorvomex.MF.Reports.Views.Views.Inventory
{
    /// <summary>
    /// Interaction logic for BomTableView.xaml
    /// </summary>
    public partial class BomTableView : UserControl
    {
        public BomTableView()
        {
            BomTableViewModel ViewModel = Ioc.Default.GetService<BomTableViewModel>();

            ViewModel.View = this;
            //Ustawianie kontekstu
            this.DataContext = ViewModel;

            InitializeComponent();
        }
    }
}
