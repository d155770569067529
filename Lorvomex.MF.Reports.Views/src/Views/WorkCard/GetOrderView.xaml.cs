/*
 * Resolves GetOrderViewModel from Ioc.Default, hands it this control through View and sets it as
 * DataContext, all before InitializeComponent so XAML bindings find their source when elements are
 * built.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Lorvomex.MF.Reports.Views.ViewModels.WorkCard;
using System.Windows;
using System.Windows.Controls;

namespace Lorvomex.MF.Reports.Views.Views.WorkCard
{
    /// <summary>
    /// Interaction logic for GetOrderView.xaml
    /// </summary>
    public partial class GetOrderView : UserControl
    {
        public GetOrderView()
        {
            GetOrderViewModel ViewModel = Ioc.Default.GetService<GetOrderViewModel>();

            ViewModel.View = this;
            //Ustawianie kontekstu
            this.DataContext = ViewModel;

            InitializeComponent();
        }
    }
}
