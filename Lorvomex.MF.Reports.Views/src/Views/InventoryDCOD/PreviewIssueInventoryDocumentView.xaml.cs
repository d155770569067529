using CommunityToolkit.Mvvm.DependencyInjection;
using Lorvomex.MF.Reports.Views.ViewModels.InventoryDCOD;
using System.Windows;

namespace Lorvomex.MF.Reports.Views.Views.InventoryDCOD
{
    /// <summary>
    /// Interaction logic for PreviewIssueInventoryDocumentView.xaml: the dialog that shows the issue
    /// basket before the document is made. The issue screen creates it, gives
    /// PreviewIssueInventoryDocumentViewModel the basket and header and shows it with ShowDialog;
    /// the view model closes it through DialogResult and Close.
    /// </summary>
    public partial class PreviewIssueInventoryDocumentView : Window
    {
        public PreviewIssueInventoryDocumentView()
        {
            PreviewIssueInventoryDocumentViewModel ViewModel = Ioc.Default.GetService<PreviewIssueInventoryDocumentViewModel>();

            ViewModel.View = this;
            //Ustawianie kontekstu
            this.DataContext = ViewModel;

            InitializeComponent();

            // Centred over, and kept above, the shell while it is shown.
            if (Application.Current?.MainWindow is Window owner && owner != this && owner.IsLoaded)
                Owner = owner;
        }
    }
}
