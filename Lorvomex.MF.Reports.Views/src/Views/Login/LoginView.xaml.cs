/*
 * Links a PasswordBox and two list boxes to LoginViewModel. Edits in the box are copied into
 * Password, and Password changes flow back to the box through a PropertyChangedEventManager
 * subscription limited to that property. Key and selection events run view-model commands.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using CommunityToolkit.Mvvm.DependencyInjection;
using Lorvomex.MF.Reports.Views.ViewModels.Login;

namespace Lorvomex.MF.Reports.Views.Views.Login
{
    /// <summary>
    /// Interaction logic for LoginView.xaml: the password box and the list events, which have no
    /// bindable command.
    /// </summary>
    public partial class LoginView : UserControl
    {
        private readonly LoginViewModel _viewModel;

        public LoginView()
        {
            _viewModel = Ioc.Default.GetService<LoginViewModel>();
            _viewModel.View = this;
            this.DataContext = _viewModel;
            // Subscribed after InitializeComponent, since the handler writes to PasswordBox.
            InitializeComponent();
            // The view model clears the password; the box follows it.
            PropertyChangedEventManager.AddHandler(_viewModel, (s, e) =>
            {
                // Setting the box raises PasswordChanged, which copies the same text back;
                // comparing first keeps a change that came from the box from rewriting it.
                if (PasswordBox.Password != _viewModel.Password) PasswordBox.Password = _viewModel.Password;
            }, nameof(LoginViewModel.Password));
        }

        private void PasswordBox_OnPasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            // PasswordBox.Password is not a dependency property and cannot be bound, so each edit
            // is copied by hand.
            _viewModel.Password = PasswordBox.Password;
        }

        private void PasswordBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            _viewModel.EnterDownCommand.Execute(e);
        }

        private void DatabaseListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Passes null, so the command gets none of the selection's added or removed items.
            _viewModel.DatabaseChangedCommand.Execute(null);
        }

        private void UserListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _viewModel.UserSelectionChangedCommand.Execute(null);
        }
    }
}
