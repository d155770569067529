/*
 * Main MahApps window bound to the IShellViewModel from Ioc.Default; all three handlers return
 * keyboard focus to FocusableElement, on any mouse press, on ScannerLoaded, and when the presented
 * content's DataContext changes.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using MahApps.Metro.Controls;
using Lorvomex.MF.Reports.Interface.IViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lorvomex.MF.Reports.Views.Views
{
    /// <summary>
    /// Interaction logic for ShellView.xaml
    /// </summary>
    public partial class ShellView : MetroWindow
    {
        public ShellView()
        {
            IShellViewModel ViewModel = Ioc.Default.GetService<IShellViewModel>();

            //Ustawianie kontekstu
            this.DataContext = ViewModel;

            InitializeComponent();
            // Set after InitializeComponent, so it replaces any Title given in the XAML.
            this.Title = $"Panel Meldunkowy {ViewModel.Version}";
        }

        /// <summary>
        /// PreviewMouseDown tunnels, so this runs before the pressed element handles the press.
        /// </summary>
        private void UIElement_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            FocusableElement.Focus();
        }

        private void ScannerLoaded(object sender, RoutedEventArgs e)
        {
            FocusableElement.Focus();
        }

        private void ContentPresenter_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FocusableElement.Focus();
        }
    }
}
