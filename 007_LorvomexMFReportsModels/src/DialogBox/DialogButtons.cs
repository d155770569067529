namespace Lorvomex.MF.Reports.Models.DialogBox
{
    /// <summary>
    /// Button set of a dialog: OK, OK and Cancel, or Yes and No.
    /// </summary>
    public enum DialogButtons
    {
        ButtonBarButtonOk,
        ButtonBarButtonOkCancel,
        YesNo
    }
}
