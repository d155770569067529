namespace Lorvomex.MF.Reports.Models
{
    /// <summary>
    /// An item of a list the worker picks from, which may be the "none" item.
    /// </summary>
    public interface INullViewItem
    {
    }

    /// <summary>
    /// The "none" item: picking it clears the choice.
    /// </summary>
    public class NullViewItem : INullViewItem
    {
    }
}
