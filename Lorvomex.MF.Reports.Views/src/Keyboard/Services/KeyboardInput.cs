/*
 * Static helpers behind both on-screen keyboards. They pick the text or password box to edit,
 * change its text as a keystroke would, build non-focusable key buttons and rows, and host them in
 * a topmost window. Every edit goes through Resolve. An explicit target counts only while it is
 * loaded; otherwise the focused box is used, except the shell's FocusableElement. OnUi moves an
 * action onto the application's dispatcher thread. ShowWindow adds WS_EX_NOACTIVATE once the
 * native handle exists, so pressing keys leaves keyboard focus in the target.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Lorvomex.MF.Reports.Views.Views;
using WpfKeyboard = System.Windows.Input.Keyboard;

namespace Sage.PL.Reports.Keyboard.Services
{
    /// <summary>
    /// What both keyboards share: the target text box, typing into it, the key buttons and the
    /// topmost window that never takes activation, so the target keeps keyboard focus.
    /// </summary>
    internal static class KeyboardInput
    {
        /// <summary>
        /// GWL_EXSTYLE selects the extended style word for GetWindowLong and SetWindowLong, and
        /// WS_EX_NOACTIVATE keeps a click from activating the window.
        /// </summary>
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_NOACTIVATE = 0x08000000;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>A text box or password box, or null for anything else.</summary>
        public static Control AsTarget(object target) => target is TextBox || target is PasswordBox ? (Control)target : null;

        public static void OnUi(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            // With no application the action runs on the calling thread; Invoke blocks until the
            // UI thread has run it.
            if (dispatcher == null || dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(action);
        }

        /// <summary>
        /// The given box while it is on the screen (none once it has left); with none given, the
        /// focused box, never the shell's hidden scanner box.
        /// </summary>
        public static Control Resolve(Control target)
        {
            // An unloaded target yields null, so keys pressed after its screen has gone are
            // dropped rather than sent to another box.
            if (target != null)
                return target.IsLoaded ? target : null;
            var focused = AsTarget(WpfKeyboard.FocusedElement);
            return focused == (Application.Current?.MainWindow as ShellView)?.FocusableElement ? null : focused;
        }

        /// <summary>The visible text box of the shell's screen that shows this item, or null.</summary>
        public static Control BoxShowing(object item) => item == null ? null : BoxShowing(Application.Current?.MainWindow, item);

        private static Control BoxShowing(DependencyObject parent, object item)
        {
            // Depth-first in child order: the first visible TextBox bound to the item wins, and a
            // null parent returns null at once.
            for (int i = 0; parent != null && i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is TextBox box && box.IsVisible && box.DataContext == item)
                    return box;
                var found = BoxShowing(child, item);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>Inserts the text at the caret, replacing the selection.</summary>
        public static void Type(Control target, string text)
        {
            switch (Resolve(target))
            {
                case TextBox textBox when !textBox.IsReadOnly:
                    // A MaxLength of 0 means no limit. Text "12345", MaxLength 6, two characters
                    // selected, typing "9": 5 - 2 + 1 = 4, accepted. An insertion over the limit
                    // is dropped whole, not truncated.
                    if (textBox.MaxLength > 0 && textBox.Text.Length - textBox.SelectionLength + text.Length > textBox.MaxLength)
                        return;
                    int start = textBox.SelectionStart;
                    textBox.SelectedText = text;
                    // Places the caret after the insert, e.g. start 3 plus "7" gives 4; otherwise
                    // the inserted text stays selected and the next key would replace it.
                    textBox.Select(start + text.Length, 0);
                    // TextBox.Text bindings update on lost focus by default, and the target keeps
                    // focus, so the source is pushed after each key.
                    textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                    break;
                case PasswordBox passwordBox:
                    // Text is appended at the end of the password, and a key is dropped once
                    // MaxLength is reached.
                    if (passwordBox.MaxLength == 0 || passwordBox.Password.Length < passwordBox.MaxLength)
                        passwordBox.Password += text;
                    break;
            }
        }

        /// <summary>Deletes the selection, or the character before the caret.</summary>
        public static void Backspace(Control target)
        {
            switch (Resolve(target))
            {
                case TextBox textBox when !textBox.IsReadOnly:
                    // With no selection, the character before the caret is selected and then
                    // replaced with nothing; at position 0 nothing is removed.
                    if (textBox.SelectionLength == 0 && textBox.SelectionStart > 0)
                        textBox.Select(textBox.SelectionStart - 1, 1);
                    textBox.SelectedText = string.Empty;
                    textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                    break;
                case PasswordBox passwordBox when passwordBox.Password.Length > 0:
                    passwordBox.Password = passwordBox.Password.Substring(0, passwordBox.Password.Length - 1);
                    break;
            }
        }

        /// <summary>Raises PreviewKeyDown and KeyDown of the Return key on the target.</summary>
        public static void Enter(Control target)
        {
            var element = Resolve(target);
            // Without a presentation source the element is not in a shown window, and no event is
            // raised.
            var source = element == null ? null : PresentationSource.FromVisual(element);
            if (source == null)
                return;
            // A handler that marks the preview handled stops the KeyDown, as with a real key
            // press.
            var args = new KeyEventArgs(WpfKeyboard.PrimaryDevice, source, Environment.TickCount, Key.Return) { RoutedEvent = UIElement.PreviewKeyDownEvent };
            element.RaiseEvent(args);
            if (!args.Handled)
                element.RaiseEvent(new KeyEventArgs(WpfKeyboard.PrimaryDevice, source, Environment.TickCount, Key.Return) { RoutedEvent = UIElement.KeyDownEvent });
        }

        public static Button KeyButton(string label, Action click, double width = 64)
        {
            // Not focusable, so a press does not take focus from the target.
            var button = new Button { Content = label, Width = width, Height = 64, Margin = new Thickness(2), FontSize = 22, Focusable = false };
            button.Click += (s, e) => click();
            return button;
        }

        public static StackPanel Row(params UIElement[] keys)
        {
            var row = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
            foreach (var key in keys)
                row.Children.Add(key);
            return row;
        }

        /// <summary>Shows the keys in a topmost window at the bottom of the screen (centre or right).</summary>
        public static Window ShowWindow(UIElement content, bool right, Action closed)
        {
            var window = new Window
            {
                Content = content,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.ToolWindow,
                ResizeMode = ResizeMode.NoResize,
                Topmost = true,
                ShowActivated = false,
                ShowInTaskbar = false,
                Focusable = false
            };
            // The extended style needs the native handle, which exists from SourceInitialized;
            // ShowActivated covers only the first show.
            window.SourceInitialized += (s, e) =>
            {
                var handle = new WindowInteropHelper(window).Handle;
                SetWindowLong(handle, GWL_EXSTYLE, GetWindowLong(handle, GWL_EXSTYLE) | WS_EX_NOACTIVATE);
            };
            // ActualWidth and ActualHeight are known once laid out. Centred example: work area
            // 1360 wide, window 300, gives Left = 530.
            window.Loaded += (s, e) =>
            {
                var area = SystemParameters.WorkArea;
                window.Left = right ? area.Right - window.ActualWidth : area.Left + (area.Width - window.ActualWidth) / 2;
                window.Top = area.Bottom - window.ActualHeight;
            };
            // Lets the owner drop its window and target references, so a later Show builds a new
            // window.
            window.Closed += (s, e) => closed();
            window.Show();
            return window;
        }
    }
}
