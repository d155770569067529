// Stand-in for MahApps.Metro, which no registry here serves: MetroWindow is a plain Window with the
// property the shell sets.
using System.Windows;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
        public static readonly DependencyProperty IgnoreTaskbarOnMaximizeProperty = DependencyProperty.Register(
            nameof(IgnoreTaskbarOnMaximize), typeof(bool), typeof(MetroWindow),
            new PropertyMetadata(false, (d, e) => ((Window)d).WindowStyle = (bool)e.NewValue ? WindowStyle.None : WindowStyle.SingleBorderWindow));

        /// <summary>
        /// When set, the maximized window has no border and covers the task bar.
        /// </summary>
        public bool IgnoreTaskbarOnMaximize
        {
            get => (bool)GetValue(IgnoreTaskbarOnMaximizeProperty);
            set => SetValue(IgnoreTaskbarOnMaximizeProperty, value);
        }
    }
}
