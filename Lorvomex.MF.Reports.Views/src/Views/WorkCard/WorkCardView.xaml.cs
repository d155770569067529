/*
 * Creates the work card view with WorkCardViewModel from Ioc.Default; the view model receives this
 * control as View and becomes the DataContext before InitializeComponent builds the XAML.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Lorvomex.MF.Reports.Views.ViewModels.WorkCard;
using System.Windows;
using System.Windows.Controls;

namespace Lorvomex.MF.Reports.Views.Views.WorkCard
{
    /// <summary>
    /// Interaction logic for WorkCardView.xaml
    /// </summary>
    public partial class WorkCardView : UserControl
    {
        public WorkCardView()
        {
            WorkCardViewModel ViewModel = Ioc.Default.GetService<WorkCardViewModel>();

            ViewModel.View = this;
            //Ustawianie kontekstu
            this.DataContext = ViewModel;

            InitializeComponent();
        }
    }
}
