using System;
using System.Windows;
using System.Windows.Threading;
using Lorvomex.MF.Reports.Models.DialogBox;
using DialogBoxResult = Lorvomex.MF.Reports.Models.DialogBox.DialogResult;

namespace Sage.PL.Reports.DialogBox.Views
{
    /// <summary>
    /// Dialog window of the panel: a text or a label with a text box, and the buttons of one button set.
    /// </summary>
    public partial class DialogWindow : Window
    {
        private readonly DialogButtons _buttons;
        private DispatcherTimer _fadeTimer;

        public DialogWindow(DialogParams dialogParams, bool withInput)
        {
            InitializeComponent();
            dialogParams ??= new DialogParams();
            _buttons = dialogParams.DialogButtons;
            Result = _buttons == DialogButtons.YesNo ? DialogBoxResult.No : DialogBoxResult.Cancel;
            // WindowMargin is room kept free between the window and the screen's edges (the keypad
            // opens at the bottom right); the content keeps its size and the window stays on the
            // screen.
            if (dialogParams.WindowMargin != default(Thickness))
                Loaded += (s, e) => PlaceWithin(dialogParams.WindowMargin);

            if (withInput)
            {
                MessageText.Visibility = Visibility.Collapsed;
                InputLabel.Text = dialogParams.LabelText ?? string.Empty;
                InputLabel.Visibility = dialogParams.LabelVisibility;
                InputBox.Visibility = Visibility.Visible;
                InputBox.Text = dialogParams.Text ?? string.Empty;
                InputBox.TextAlignment = dialogParams.TextAlignment;
                if (dialogParams.TextLength > 0)
                    InputBox.MaxLength = dialogParams.TextLength;
            }
            else
            {
                MessageText.Text = dialogParams.Text ?? string.Empty;
                MessageText.TextAlignment = dialogParams.TextAlignment;
            }

            bool yesNo = _buttons == DialogButtons.YesNo || _buttons == DialogButtons.YesNoCancel;
            CancelButton.Visibility = _buttons == DialogButtons.YesNoCancel ? Visibility.Visible : Visibility.Collapsed;
            PositiveButton.Content = !string.IsNullOrEmpty(dialogParams.YesButtonText) ? dialogParams.YesButtonText : yesNo ? "Tak" : "OK";
            NegativeButton.Content = !string.IsNullOrEmpty(dialogParams.NoButtonText) ? dialogParams.NoButtonText : yesNo ? "Nie" : "Anuluj";
            NegativeButton.Visibility = _buttons == DialogButtons.ButtonBarButtonOk ? Visibility.Collapsed : Visibility.Visible;

            if (dialogParams.FadeOptions != null && dialogParams.FadeOptions.FadeTime > 0)
            {
                _fadeTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(dialogParams.FadeOptions.FadeTime) };
                _fadeTimer.Tick += (s, e) => Close();
                Loaded += (s, e) => _fadeTimer.Start();
            }

            Closed += (s, e) => _fadeTimer?.Stop();
        }

        /// <summary>
        /// Result of the pressed button; No (Yes/No set) or Cancel (other sets) until one is pressed.
        /// </summary>
        public DialogBoxResult Result { get; private set; }

        /// <summary>
        /// True when the window was closed by one of its buttons.
        /// </summary>
        public bool ButtonPressed { get; private set; }

        private void PositiveButton_Click(object sender, RoutedEventArgs e)
        {
            CloseWith(_buttons == DialogButtons.YesNo || _buttons == DialogButtons.YesNoCancel ? DialogBoxResult.Yes : DialogBoxResult.OK);
        }

        private void NegativeButton_Click(object sender, RoutedEventArgs e)
        {
            CloseWith(_buttons == DialogButtons.YesNo || _buttons == DialogButtons.YesNoCancel ? DialogBoxResult.No : DialogBoxResult.Cancel);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            CloseWith(DialogBoxResult.Cancel);
        }

        private void PlaceWithin(Thickness margin)
        {
            var area = SystemParameters.WorkArea;
            Left = Math.Max(area.Left, Math.Min(area.Right - ActualWidth, area.Left + margin.Left + (area.Width - margin.Left - margin.Right - ActualWidth) / 2));
            Top = Math.Max(area.Top, Math.Min(area.Bottom - ActualHeight, area.Top + margin.Top + (area.Height - margin.Top - margin.Bottom - ActualHeight) / 2));
        }

        private void CloseWith(DialogBoxResult result)
        {
            Result = result;
            ButtonPressed = true;
            Close();
        }
    }
}
