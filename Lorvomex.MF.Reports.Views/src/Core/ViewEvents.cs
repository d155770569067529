/*
 * Attached properties that let XAML run a view model's command when an element loads or unloads,
 * and hand a button's keyboard target to the on-screen keyboard service on each click. Each
 * property's change callback subscribes a handler to the element's event, and the handler reads
 * the property's value when the event fires, so it uses whatever is bound at that moment.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CommunityToolkit.Mvvm.DependencyInjection;
using Sage.PL.Reports.Keyboard.Interfaces;

namespace Lorvomex.MF.Reports.Core
{
    /// <summary>
    /// Runs a view model's command when its view is loaded or unloaded:
    /// core:ViewEvents.LoadedCommand="{Binding LoadedCommand}".
    /// </summary>
    public static class ViewEvents
    {
        /// <summary>
        /// The command is looked up when Loaded fires, and a null command is skipped; the element
        /// must be a FrameworkElement, or the cast throws.
        /// </summary>
        public static readonly DependencyProperty LoadedCommandProperty = DependencyProperty.RegisterAttached(
            "LoadedCommand", typeof(ICommand), typeof(ViewEvents),
            new PropertyMetadata(null, (d, e) => ((FrameworkElement)d).Loaded += (s, a) => GetLoadedCommand(d)?.Execute(null)));

        /// <summary>
        /// Works like LoadedCommand, but on Unloaded.
        /// </summary>
        public static readonly DependencyProperty UnloadedCommandProperty = DependencyProperty.RegisterAttached(
            "UnloadedCommand", typeof(ICommand), typeof(ViewEvents),
            new PropertyMetadata(null, (d, e) => ((FrameworkElement)d).Unloaded += (s, a) => GetUnloadedCommand(d)?.Execute(null)));

        /// <summary>
        /// The field that the on-screen keyboard opened by this button types into, handed to the
        /// keyboard on the click, before the button's command opens it:
        /// core:ViewEvents.KeyboardTarget="{Binding ElementName=SearchTextBox}".
        /// </summary>
        public static readonly DependencyProperty KeyboardTargetProperty = DependencyProperty.RegisterAttached(
            "KeyboardTarget", typeof(object), typeof(ViewEvents),
            new PropertyMetadata(null, (d, e) =>
            {
                // Subscribing only when there was no earlier value keeps a change of target from
                // adding a second Click handler; the handler reads the current target at click
                // time.
                if (e.OldValue == null)
                    ((ButtonBase)d).Click += (s, a) => Ioc.Default.GetRequiredService<IKeyboardServices>().SetFocusedControlCommand.Execute(GetKeyboardTarget(d));
            }));

        /// <summary>
        /// WPF needs this Get/Set pair for each property so XAML can set it on any element.
        /// </summary>
        public static ICommand GetLoadedCommand(DependencyObject d) => (ICommand)d.GetValue(LoadedCommandProperty);
        public static void SetLoadedCommand(DependencyObject d, ICommand value) => d.SetValue(LoadedCommandProperty, value);
        public static ICommand GetUnloadedCommand(DependencyObject d) => (ICommand)d.GetValue(UnloadedCommandProperty);
        public static void SetUnloadedCommand(DependencyObject d, ICommand value) => d.SetValue(UnloadedCommandProperty, value);
        public static object GetKeyboardTarget(DependencyObject d) => d.GetValue(KeyboardTargetProperty);
        public static void SetKeyboardTarget(DependencyObject d, object value) => d.SetValue(KeyboardTargetProperty, value);
    }
}
