namespace Lorvomex.MF.Reports.Models
{
    /// <summary>
    /// An item of the selection screen: the text shown and the object chosen with it.
    /// </summary>
    public class SelectionItem
    {
        public SelectionItem(string text, object objectData, bool isSelected = false)
        {
            Text = text;
            ObjectData = objectData;
            IsSelected = isSelected;
        }

        public string Text { get; }
        public object ObjectData { get; }
        public bool IsSelected { get; }
    }
}
