/*
 * Binds the started-operation view to its view model from Ioc.Default and filters typed text so a
 * box accepts digits plus at most one decimal separator; MakedQtyTextBox takes focus when it
 * loads.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Lorvomex.MF.Reports.Styles;
using Lorvomex.MF.Reports.Views.ViewModels.Operation;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lorvomex.MF.Reports.Views.Views.Operation
{
    /// <summary>
    /// Interaction logic for StartedOperationView.xaml
    /// </summary>
    public partial class StartedOperationView : UserControl
    {
        public StartedOperationView()
        {
            StartedOperationViewModel ViewModel = Ioc.Default.GetService<StartedOperationViewModel>();

            ViewModel.View = this;
            //Ustawianie kontekstu
            this.DataContext = ViewModel;
            InitializeComponent();
        }

        /// <summary>
        /// Matches any run of non-digit characters, so a match marks input to reject.
        /// </summary>
        Regex regex = new Regex("[^0-9]+");

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Either "." or "," counts as the separator: after "12" a typed "," passes, after
            // "12.5" it is blocked, and on blank text it is blocked.
            if (e.Text == "." || e.Text == ",")
            { 
                TextBox textBox = sender as TextBox;

                if (textBox != null)
                {
                    if (textBox.Text.Contains(".") || textBox.Text.Contains(","))
                    {
                        e.Handled = true;
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(textBox.Text))
                    {
                        e.Handled = true;
                        return;
                    }
                    e.Handled = false;
                    return;
                }
            }

            // Everything else, including a separator from a sender that is not a TextBox, goes
            // through the regex; setting Handled to true stops the character.
            e.Handled = regex.IsMatch(e.Text);
        }

        private void MakedQtyTextBox_OnLoaded(object sender, RoutedEventArgs e)
        {
            MakedQtyTextBox.Focus();
        }
    }
}
