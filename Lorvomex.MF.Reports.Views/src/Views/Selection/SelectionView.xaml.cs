/*
 * Binds the selection view to the ISelectionViewModel implementation registered in Ioc.Default,
 * set as DataContext before InitializeComponent; unlike the other views here, it passes no
 * reference to itself to the view model.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Lorvomex.MF.Reports.Interface.IViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Lorvomex.MF.Reports.Views.Views.Selection
{
    /// <summary>
    /// Interaction logic for SelectionView.xaml
    /// </summary>
    public partial class SelectionView : UserControl
    {
        public SelectionView()
        {
            ISelectionViewModel ViewModel = Ioc.Default.GetService<ISelectionViewModel>();

            //Ustawianie kontekstu
            this.DataContext = ViewModel;
            InitializeComponent();
        }
    }
}
