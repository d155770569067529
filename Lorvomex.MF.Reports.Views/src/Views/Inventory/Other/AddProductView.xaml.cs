using CommunityToolkit.Mvvm.DependencyInjection;
using Lorvomex.MF.Reports.Entities;
using Lorvomex.MF.Reports.Views.ViewModels.Inventory.Other;
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Data;

namespace Lorvomex.MF.Reports.Views.Views.Inventory.Other
{
    /// <summary>
    /// Interaction logic for AddProductView.xaml
    /// </summary>
    public partial class AddProductView : UserControl
    {
        public AddProductView()
        {
            AddProductViewModel ViewModel = Ioc.Default.GetService<AddProductViewModel>();

            // View is handed over before DataContext and InitializeComponent, so it is set before
            // any binding runs.
            ViewModel.View = this;
            //Ustawianie kontekstu
            this.DataContext = ViewModel;

            InitializeComponent();
        }

        private void SearchTextBox_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The view model opens the on-screen keyboard on load; it types into this box.
            SearchTextBox.Focus();
        }

        private void SearchTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // The view model keeps no search text, so the products shown are narrowed here: a
            // product stays when its code or name contains the text, case aside.
            ICollectionView view = CollectionViewSource.GetDefaultView(ProductsDataGrid.ItemsSource);
            if (view == null)
                return;

            string text = SearchTextBox.Text?.Trim();
            if (string.IsNullOrEmpty(text))
            {
                view.Filter = null;
                return;
            }

            view.Filter = item => item is ProductionInventoryItem product
                && ((product.ItemCode ?? string.Empty).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0
                    || (product.ItemName ?? string.Empty).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
