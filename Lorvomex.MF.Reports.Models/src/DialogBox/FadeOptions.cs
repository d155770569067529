namespace Lorvomex.MF.Reports.Models.DialogBox
{
    /// <summary>
    /// Makes a message close by itself after FadeTime seconds.
    /// </summary>
    public class FadeOptions
    {
        public double FadeTime { get; set; }
    }
}
