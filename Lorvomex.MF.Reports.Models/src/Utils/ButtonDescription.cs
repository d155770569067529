/*
 * Describes a bindable tile or top-bar button: its caption, icon path, command with its parameter,
 * and visibility. Every property goes through SetProperty, which raises change notification only
 * when the value differs, so a bound button updates when a screen swaps its command or hides it.
 */
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Lorvomex.MF.Reports.Models.Utils
{
    /// <summary>
    /// A tile or top-bar button: caption, vector icon and the command it runs.
    /// </summary>
    public class ButtonDescription : ObservableObject
    {
        private string _caption;
        private string _vectorIconPath;
        private ICommand _command;
        private object _commandParameter;
        /// <summary>
        /// Buttons start visible; a screen must set Collapsed or Hidden to take one off.
        /// </summary>
        private Visibility _visibility = Visibility.Visible;

        public string Caption { get => _caption; set => SetProperty(ref _caption, value); }
        public string VectorIconPath { get => _vectorIconPath; set => SetProperty(ref _vectorIconPath, value); }
        public ICommand Command { get => _command; set => SetProperty(ref _command, value); }
        public object CommandParameter { get => _commandParameter; set => SetProperty(ref _commandParameter, value); }
        public Visibility Visibility { get => _visibility; set => SetProperty(ref _visibility, value); }
    }
}
