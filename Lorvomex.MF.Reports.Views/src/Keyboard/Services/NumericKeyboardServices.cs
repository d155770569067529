using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Sage.PL.Reports.Keyboard.Interfaces;

namespace Sage.PL.Reports.Keyboard.Services
{
    /// <summary>
    /// On-screen numeric keypad (0-9, comma, backspace, Enter that closes it), typing into the text
    /// box passed to Show, the box showing the line passed or, for null, into the focused one.
    /// </summary>
    public class NumericKeyboardServices : INumericKeyboardServices
    {
        private Window _window;
        private Control _target;

        public NumericKeyboardServices()
        {
            ShowNumericKeyboardCommand = new RelayCommand<object>(Show);
            CloseNumericKeyboardCommand = new RelayCommand(Close);
        }

        public bool IsNumericKeyboardOpen => _window != null;

        public ICommand ShowNumericKeyboardCommand { get; }

        public ICommand CloseNumericKeyboardCommand { get; }

        public void Show(object target)
        {
            KeyboardInput.OnUi(() =>
            {
                // A selected line moves the keypad to the quantity box on its card.
                _target = KeyboardInput.AsTarget(target) ?? KeyboardInput.BoxShowing(target);
                if (_window != null)
                    return;
                var rows = new StackPanel { Margin = new Thickness(4) };
                foreach (var digits in new[] { "789", "456", "123", "0," })
                    rows.Children.Add(KeyboardInput.Row(digits.Select(c => KeyboardInput.KeyButton(c.ToString(), () => KeyboardInput.Type(_target, c.ToString()))).ToArray()));
                ((StackPanel)rows.Children[3]).Children.Add(KeyboardInput.KeyButton("⌫", () => KeyboardInput.Backspace(_target)));
                rows.Children.Add(KeyboardInput.Row(KeyboardInput.KeyButton("↵", Close, 200)));
                _window = KeyboardInput.ShowWindow(rows, true, () =>
                {
                    _window = null;
                    _target = null;
                });
            });
        }

        public void Close()
        {
            KeyboardInput.OnUi(() => _window?.Close());
        }
    }
}
