using CommunityToolkit.Mvvm.DependencyInjection;
using Lorvomex.MF.Reports.Views.ViewModels.InventoryDCOD;
using System.Windows;
using System.Windows.Input;

namespace Lorvomex.MF.Reports.Views.Views.InventoryDCOD
{
    /// <summary>
    /// Interaction logic for ScannerBomView.xaml: the dialog in which a scanned BOM line gets its
    /// delivery and quantity. The issue screen creates it, fills ScannerBomViewModel (item, basket,
    /// serial number, step) and shows it with ShowDialog; the view model closes it through
    /// DialogResult and Close.
    /// </summary>
    public partial class ScannerBomView : Window
    {
        private readonly ScannerBomViewModel _viewModel;

        public ScannerBomView()
        {
            _viewModel = Ioc.Default.GetService<ScannerBomViewModel>();

            // View is handed over before DataContext and InitializeComponent; the view model reads
            // TB_Text_Scanner and closes the dialog through it.
            _viewModel.View = this;
            //Ustawianie kontekstu
            this.DataContext = _viewModel;

            InitializeComponent();

            // Centred over, and kept above, the shell while it is shown.
            if (Application.Current?.MainWindow is Window owner && owner != this && owner.IsLoaded)
                Owner = owner;
        }

        private void TB_Text_Scanner_OnKeyDown(object sender, KeyEventArgs e)
        {
            _viewModel.ScannerTextChangedCommand.Execute(e);
        }
    }
}
