using System.Windows.Input;
using Lorvomex.MF.Reports.Models.DialogBox;

namespace Lorvomex.MF.Reports.Interface.IDialogBox
{
    /// <summary>
    /// Shows messages, questions and the text-entry dialog of the panel.
    /// </summary>
    public interface IDialogService
    {
        bool IsDialogOpen { get; }

        void ShowMessage(string text);

        void ShowMessage(DialogParams dialogParams);

        DialogResult ShowDialog(DialogParams dialogParams);

        void ShowDialogForProperty(DialogParams dialogParams, ICommand closedCommand, ICommand openKeyboardCommand, ICommand setFocusedControlCommand);
    }
}
