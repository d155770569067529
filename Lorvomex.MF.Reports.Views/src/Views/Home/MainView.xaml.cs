/*
 * Resolves MainViewModel from the Ioc container, gives it this view and makes it the data context
 * before InitializeComponent, so XAML bindings find it.
 */
using System.Windows.Controls;
using CommunityToolkit.Mvvm.DependencyInjection;
using Lorvomex.MF.Reports.Views.ViewModels.Home;

namespace Lorvomex.MF.Reports.Views.Views.Home
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : UserControl
    {
        public MainView()
        {
            MainViewModel ViewModel = Ioc.Default.GetService<MainViewModel>();
            ViewModel.View = this;
            this.DataContext = ViewModel;
            InitializeComponent();
        }
    }
}
