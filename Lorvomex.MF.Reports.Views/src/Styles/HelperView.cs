using System.Windows;

namespace Lorvomex.MF.Reports.Styles
{
    /// <summary>
    /// Sizes of the screens are designed for a panel 768 pixels high; this scales them to the
    /// screen in use.
    /// </summary>
    public static class HelperView
    {
        public static double GetHeight(double designHeight)
        {
            return designHeight * SystemParameters.PrimaryScreenHeight / 768;
        }
    }
}
