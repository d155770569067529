/*
 * Every dialog goes through CreateWindow, which picks the owner and counts the window as open
 * until it closes, and IsDialogOpen reads that count. ShowDialog blocks the caller until the
 * window closes and returns its result. ShowDialogForProperty returns as soon as the window is
 * shown and reports the entered text later through the closed command.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Models.DialogBox;
using Sage.PL.Reports.DialogBox.Views;
using DialogBoxResult = Lorvomex.MF.Reports.Models.DialogBox.DialogResult;

namespace Sage.PL.Reports.DialogBox.Services
{
    /// <summary>
    /// Shows the panel's messages and questions modally and its text-entry dialog non-modally, on the UI
    /// thread whichever thread calls it.
    /// </summary>
    public class DialogService : IDialogService
    {
        private int _openDialogs;

        public DialogService()
        {
        }

        /// <summary>
        /// Read with Volatile because the count is changed with Interlocked and may be read from
        /// another thread.
        /// </summary>
        public bool IsDialogOpen => Volatile.Read(ref _openDialogs) > 0;

        public void ShowMessage(string text)
        {
            ShowMessage(new DialogParams { Text = text, DialogButtons = DialogButtons.ButtonBarButtonOk });
        }

        public void ShowMessage(DialogParams dialogParams)
        {
            ShowDialog(dialogParams);
        }

        public DialogBoxResult ShowDialog(DialogParams dialogParams)
        {
            return OnUiThread(() =>
            {
                var window = CreateWindow(dialogParams, false);
                window.ShowDialog();
                return window.Result;
            });
        }

        public void ShowDialogForProperty(DialogParams dialogParams, ICommand closedCommand, ICommand openKeyboardCommand, ICommand setFocusedControlCommand)
        {
            OnUiThread(() =>
            {
                var window = CreateWindow(dialogParams, true);
                var box = window.InputBox;
                RoutedEventHandler loaded = null;
                // The handler removes itself, so focus, caret and keyboard setup run only on the
                // first load; the caret goes after the preset text.
                loaded = (s, e) =>
                {
                    box.Loaded -= loaded;
                    box.Focus();
                    box.CaretIndex = box.Text.Length;
                    // Both keyboard commands get the text box as their parameter.
                    Execute(openKeyboardCommand, box);
                    Execute(setFocusedControlCommand, box);
                };
                box.Loaded += loaded;
                // Closing the window without a button still reports its No/Cancel result, but with no text.
                window.Closed += (s, e) => Execute(closedCommand, new ReturnParameters
                {
                    TextValue = window.ButtonPressed ? box.Text : null,
                    DialogResult = window.Result
                });
                window.Show();
                return true;
            });
        }

        private DialogWindow CreateWindow(DialogParams dialogParams, bool withInput)
        {
            var owner = Application.Current?.MainWindow;
            var window = new DialogWindow(dialogParams, withInput);
            // The main window becomes the owner only when it is loaded and is not this dialog;
            // otherwise the dialog is centred on the screen.
            if (owner != null && owner != window && owner.IsLoaded)
                window.Owner = owner;
            else
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Interlocked.Increment(ref _openDialogs);
            // This handler is attached before the caller's Closed handlers, so the count is
            // already lowered when they run.
            window.Closed += (s, e) => Interlocked.Decrement(ref _openDialogs);
            return window;
        }

        private static void Execute(ICommand command, object parameter)
        {
            // A null command, or one that refuses the parameter, is skipped.
            if (command != null && command.CanExecute(parameter))
                command.Execute(parameter);
        }

        private static T OnUiThread<T>(Func<T> func)
        {
            var dispatcher = Application.Current?.Dispatcher;
            // With no application dispatcher, or when already on its thread, the function runs
            // directly; otherwise Invoke blocks until the UI thread has run it.
            return dispatcher == null || dispatcher.CheckAccess() ? func() : dispatcher.Invoke(func);
        }
    }
}
