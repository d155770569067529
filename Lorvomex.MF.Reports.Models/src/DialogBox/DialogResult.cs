namespace Lorvomex.MF.Reports.Models.DialogBox
{
    /// <summary>
    /// Button with which the user closed a dialog.
    /// </summary>
    public enum DialogResult
    {
        Yes,
        No,
        OK,
        Cancel
    }
}
