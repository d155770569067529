using CommunityToolkit.Mvvm.DependencyInjection;
using Lorvomex.MF.Reports.Views.ViewModels.InventoryDCOD;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lorvomex.MF.Reports.Views.Views.InventoryDCOD
{
    /// <summary>
    /// Interaction logic for IssueInventoryView.xaml: the search box's keys (scanner codes end
    /// with Enter) and the hidden quantity box's text go to the view model with their event args.
    /// </summary>
    public partial class IssueInventoryView : UserControl
    {
        private readonly IssueInventoryViewModel _viewModel;

        public IssueInventoryView()
        {
            _viewModel = Ioc.Default.GetService<IssueInventoryViewModel>();

            // View is handed over before DataContext and InitializeComponent; the view model reads
            // GridItem, GridItem_Right, TB_TextSearch and TB_Hidden from it.
            _viewModel.View = this;
            //Ustawianie kontekstu
            this.DataContext = _viewModel;

            InitializeComponent();
            // While the screen is shown, a key anywhere in the shell reaches the search first.
            Loaded += (s, e) => Application.Current.MainWindow.PreviewKeyDown += Shell_OnPreviewKeyDown;
            Unloaded += (s, e) => Application.Current.MainWindow.PreviewKeyDown -= Shell_OnPreviewKeyDown;
        }

        /// <summary>
        /// In scanner mode the search box takes the keys, so a scan after a tap (which focuses the
        /// tapped button) or after the scanner dialog still reaches it and is not an Enter on a button.
        /// </summary>
        private void Shell_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (_viewModel.ScannerMode && !TB_TextSearch.IsKeyboardFocused)
                TB_TextSearch.Focus();
        }

        private void TB_TextSearch_OnKeyDown(object sender, KeyEventArgs e)
        {
            _viewModel.ScannerTextChangedCommand.Execute(e);
        }

        private void TB_Hidden_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            _viewModel.TextChangedFromNumericKeyboardCommand.Execute(e);
        }
    }
}
