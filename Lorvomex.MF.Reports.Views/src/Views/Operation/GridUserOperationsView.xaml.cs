/*
 * Binds the operations grid view to its view model from Ioc.Default and, once the grid has loaded,
 * stretches the grid's last column to fill the width left over.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Lorvomex.MF.Reports.Styles;
using Lorvomex.MF.Reports.Views.ViewModels.Operation;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Lorvomex.MF.Reports.Views.Views.Operation
{
    /// <summary>
    /// Interaction logic for GridUserOperationsView.xaml
    /// </summary>
    public partial class GridUserOperationsView : UserControl
    {
        public GridUserOperationsView()
        {
            GridUserOperationsViewModel ViewModel = Ioc.Default.GetService<GridUserOperationsViewModel>();

            ViewModel.View = this;
            //Ustawianie kontekstu
            this.DataContext = ViewModel;
            InitializeComponent();
        }
        private void DataGrid_OnLoaded(object sender, RoutedEventArgs e)
        {
            // With no columns, LastOrDefault gives null and nothing changes.
            if (DataGrid.Columns.LastOrDefault() is DataGridColumn column)
            {
                // A star width of 1 makes this column take all the space the other columns leave,
                // but not less than the minimum set next.
                column.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                column.MinWidth = HelperView.GetHeight(250);
            }
        }
    }
}
