using System.Windows.Input;

namespace Sage.PL.Reports.Keyboard.Interfaces
{
    /// <summary>
    /// The on-screen numeric keypad, typing into the text box it was given or the focused one.
    /// </summary>
    public interface INumericKeyboardServices
    {
        void Show(object target);

        void Close();

        bool IsNumericKeyboardOpen { get; }

        ICommand ShowNumericKeyboardCommand { get; }

        ICommand CloseNumericKeyboardCommand { get; }
    }
}
