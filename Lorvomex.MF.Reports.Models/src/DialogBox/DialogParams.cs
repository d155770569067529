using System.Windows;

namespace Lorvomex.MF.Reports.Models.DialogBox
{
    /// <summary>
    /// Settings of one dialog: its text, buttons and captions, the optional text-entry label and box,
    /// layout and the optional self-closing.
    /// </summary>
    public class DialogParams
    {
        public DialogButtons DialogButtons { get; set; }
        public string Text { get; set; }
        public string YesButtonText { get; set; }
        public string NoButtonText { get; set; }
        public string LabelText { get; set; }
        public Visibility LabelVisibility { get; set; } = Visibility.Collapsed;
        public int TextLength { get; set; }
        public TextAlignment TextAlignment { get; set; } = TextAlignment.Center;
        public Thickness WindowMargin { get; set; }
        public Resolution Resolution { get; set; }
        public FadeOptions FadeOptions { get; set; }
    }
}
