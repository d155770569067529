using CommunityToolkit.Mvvm.DependencyInjection;
using Lorvomex.MF.Reports.Views.ViewModels.InventoryDCOD;
using System.Windows.Controls;

namespace Lorvomex.MF.Reports.Views.Views.InventoryDCOD
{
    /// <summary>
    /// Interaction logic for IssueCorrectionInventoryView.xaml: the hidden quantity box's text goes
    /// to the view model with its event args.
    /// </summary>
    public partial class IssueCorrectionInventoryView : UserControl
    {
        private readonly IssueCorrectionInventoryViewModel _viewModel;

        public IssueCorrectionInventoryView()
        {
            _viewModel = Ioc.Default.GetService<IssueCorrectionInventoryViewModel>();

            // View is handed over before DataContext and InitializeComponent; the view model reads
            // GridItem, GridItem_Right, TB_TextSearch and TB_Hidden from it.
            _viewModel.View = this;
            //Ustawianie kontekstu
            this.DataContext = _viewModel;

            InitializeComponent();
        }

        private void TB_Hidden_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            _viewModel.TextChangedFromNumericKeyboardCommand.Execute(e);
        }
    }
}
