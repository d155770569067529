/*
 * Turns an OperationState into a localized status text for a one-way binding; an unknown value, or
 * null, gives an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CommunityToolkit.Mvvm.DependencyInjection;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Models.Operation;

namespace Lorvomex.MF.Reports.Core
{
    /// <summary>
    /// Shows the state of the operation on a machine as the work card's status line does; no
    /// state shows nothing.
    /// </summary>
    public class OperationStateTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The language manager is resolved on every conversion, so the text follows the
            // language current at that moment.
            var texts = Ioc.Default.GetRequiredService<ILanguageManager>().CommonManager;
            switch (value)
            {
                case OperationState.Starting:
                    return texts.Status + ": " + texts.Planned;
                case OperationState.InProgress:
                    return texts.Status + ": " + texts.Started;
                case OperationState.ScheduledForAnotherEmployee:
                    return texts.Status + ": " + texts.ScheduledForAnotherEmployee;
                // This state has a complete text of its own, so it gets no status prefix.
                case OperationState.StartedByOtherUser:
                    return texts.OperationStartedByOtherUserStatus;
                case OperationState.Discontinued:
                    return texts.Status + ": " + texts.Stopped;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Only source-to-target conversion is supported; a two-way binding throws here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
