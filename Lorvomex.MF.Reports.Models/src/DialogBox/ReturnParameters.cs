namespace Lorvomex.MF.Reports.Models.DialogBox
{
    /// <summary>
    /// What a text-entry dialog hands to its closed command: the entered text and the pressed button.
    /// </summary>
    public class ReturnParameters
    {
        public string TextValue { get; set; }
        public DialogResult DialogResult { get; set; }
    }
}
