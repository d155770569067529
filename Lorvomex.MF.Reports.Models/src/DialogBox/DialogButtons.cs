namespace Lorvomex.MF.Reports.Models.DialogBox
{
    /// <summary>
    /// Button set of a dialog: OK, OK and Cancel, Yes and No, or Yes, No and Cancel.
    /// </summary>
    public enum DialogButtons
    {
        ButtonBarButtonOk,
        ButtonBarButtonOkCancel,
        YesNo,
        YesNoCancel
    }
}
