/*
 * Binds the work card selection view to WorkCardSelectionViewModel from Ioc.Default, giving the
 * view model this control as View.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Lorvomex.MF.Reports.Views.ViewModels.WorkCard;
using System.Windows;
using System.Windows.Controls;

namespace Lorvomex.MF.Reports.Views.Views.WorkCard
{
    /// <summary>
    /// Interaction logic for WorkCardSelectionView.xaml
    /// </summary>
    public partial class WorkCardSelectionView : UserControl
    {
        public WorkCardSelectionView()
        {
            //Ustawianie kontekstu
            WorkCardSelectionViewModel ViewModel = Ioc.Default.GetService<WorkCardSelectionViewModel>();
            ViewModel.View = this;
            this.DataContext = ViewModel;
                
            // Called after DataContext is set so bindings resolve against the view model on
            // creation.
            InitializeComponent();
        }
    }
}
