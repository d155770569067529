using System.Windows.Input;

namespace Sage.PL.Reports.Keyboard.Interfaces
{
    /// <summary>
    /// The full on-screen keyboard, typing into the text box it was given or the focused one.
    /// </summary>
    public interface IKeyboardServices
    {
        void ShowKeyboard();

        void CloseKeyboard();

        bool IsKeyboardOpen { get; }

        ICommand OpenKeyboardCommand { get; }

        ICommand SetFocusedControlCommand { get; }
    }
}
