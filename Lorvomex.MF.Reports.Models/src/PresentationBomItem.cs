namespace Lorvomex.MF.Reports.Models
{
    /// <summary>
    /// How a BOM line names its product on the stock screens (setting PresentationBomItem).
    /// </summary>
    public enum PresentationBomItem
    {
        Name,
        Code
    }
}
