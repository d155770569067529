using System.Windows;
using System.Windows.Input;

namespace Lorvomex.MF.Reports.Core
{
    /// <summary>
    /// Runs a view model's command when its view is loaded or unloaded:
    /// core:ViewEvents.LoadedCommand="{Binding LoadedCommand}".
    /// </summary>
    public static class ViewEvents
    {
        public static readonly DependencyProperty LoadedCommandProperty = DependencyProperty.RegisterAttached(
            "LoadedCommand", typeof(ICommand), typeof(ViewEvents),
            new PropertyMetadata(null, (d, e) => ((FrameworkElement)d).Loaded += (s, a) => GetLoadedCommand(d)?.Execute(null)));

        public static readonly DependencyProperty UnloadedCommandProperty = DependencyProperty.RegisterAttached(
            "UnloadedCommand", typeof(ICommand), typeof(ViewEvents),
            new PropertyMetadata(null, (d, e) => ((FrameworkElement)d).Unloaded += (s, a) => GetUnloadedCommand(d)?.Execute(null)));

        public static ICommand GetLoadedCommand(DependencyObject d) => (ICommand)d.GetValue(LoadedCommandProperty);
        public static void SetLoadedCommand(DependencyObject d, ICommand value) => d.SetValue(LoadedCommandProperty, value);
        public static ICommand GetUnloadedCommand(DependencyObject d) => (ICommand)d.GetValue(UnloadedCommandProperty);
        public static void SetUnloadedCommand(DependencyObject d, ICommand value) => d.SetValue(UnloadedCommandProperty, value);
    }
}
