/*
 * Builds the keyboard window on the first show and keeps at most one open. The commands only set
 * the target box, and a second show leaves the open window as it is. The reset handed to the
 * window clears the target, Shift and the kept letter keys, so the next show builds a fresh
 * window.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Sage.PL.Reports.Keyboard.Interfaces;

namespace Sage.PL.Reports.Keyboard.Services
{
    /// <summary>
    /// Full on-screen keyboard: digits, letters with the Polish ones, space, backspace, Enter,
    /// one-shot Shift and close, typing into the box set by SetFocusedControlCommand or the focused one.
    /// </summary>
    public class KeyboardServices : IKeyboardServices
    {
        /// <summary>
        /// Rows of keys that follow Shift; the digit, space and control keys do not.
        /// </summary>
        private static readonly string[] LetterRows = { "qwertyuiop", "asdfghjkl", "zxcvbnm,.-", "ąćęłńóśźż" };

        /// <summary>
        /// The letter buttons of the open window, kept so ToggleShift can relabel them.
        /// </summary>
        private readonly List<Button> _letterKeys = new List<Button>();
        private Window _window;
        private Control _target;
        private bool _shift;

        public KeyboardServices()
        {
            // When the keyboard is already open, only the target changes.
            OpenKeyboardCommand = new RelayCommand<object>(x =>
            {
                SetTarget(x);
                ShowKeyboard();
            });
            SetFocusedControlCommand = new RelayCommand<object>(SetTarget);
        }

        public bool IsKeyboardOpen => _window != null;

        public ICommand OpenKeyboardCommand { get; }

        public ICommand SetFocusedControlCommand { get; }

        public void ShowKeyboard()
        {
            KeyboardInput.OnUi(() =>
            {
                // A second show while open keeps the current window and its state.
                if (_window != null)
                    return;
                var rows = new StackPanel { Margin = new Thickness(4) };
                rows.Children.Add(KeyboardInput.Row("1234567890".Select(c => KeyboardInput.KeyButton(c.ToString(), () => KeyboardInput.Type(_target, c.ToString()))).ToArray()));
                foreach (var letters in LetterRows)
                {
                    var keys = letters.Select(c => KeyboardInput.KeyButton(c.ToString(), () => TypeLetter(c))).ToArray();
                    _letterKeys.AddRange(keys);
                    rows.Children.Add(KeyboardInput.Row(keys));
                }
                rows.Children.Add(KeyboardInput.Row(
                    KeyboardInput.KeyButton("⇧", ToggleShift, 100),
                    KeyboardInput.KeyButton(" ", () => KeyboardInput.Type(_target, " "), 330),
                    KeyboardInput.KeyButton("⌫", () => KeyboardInput.Backspace(_target), 100),
                    KeyboardInput.KeyButton("↵", () => KeyboardInput.Enter(_target), 100),
                    KeyboardInput.KeyButton("✕", CloseKeyboard, 100)));
                _window = KeyboardInput.ShowWindow(rows, false, () =>
                {
                    _window = null;
                    _target = null;
                    _shift = false;
                    _letterKeys.Clear();
                });
            });
        }

        public void CloseKeyboard()
        {
            KeyboardInput.OnUi(() => _window?.Close());
        }

        private void SetTarget(object target)
        {
            _target = KeyboardInput.AsTarget(target);
        }

        private void TypeLetter(char letter)
        {
            // Shift is one-shot: with it on, 'a' types 'A' and Shift turns off, so the keys show
            // lower case again.
            KeyboardInput.Type(_target, (_shift ? char.ToUpperInvariant(letter) : letter).ToString());
            if (_shift)
                ToggleShift();
        }

        private void ToggleShift()
        {
            _shift = !_shift;
            foreach (var key in _letterKeys)
            {
                var label = (string)key.Content;
                // Keys such as ',', '.' and '-' stay the same under case mapping; the cast expects
                // each letter key's content to be its label string.
                key.Content = _shift ? label.ToUpperInvariant() : label.ToLowerInvariant();
            }
        }
    }
}
