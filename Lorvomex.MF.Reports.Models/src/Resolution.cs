namespace Lorvomex.MF.Reports.Models
{
    /// <summary>
    /// Screen shape of the panel (setting Resolution): 16:9 (1360x768) or 4:3 (1024x768).
    /// </summary>
    public enum Resolution
    {
        Resolution16_9,
        Resolution4_3
    }
}
