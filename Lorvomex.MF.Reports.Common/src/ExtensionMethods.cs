using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using System.Windows.Media;

namespace Lorvomex.MF.Reports.Common
{
    /// <summary>
    /// Small helpers the screens share.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// A brush of a colour written as "#RRGGBB" or "#AARRGGBB".
        /// </summary>
        public static SolidColorBrush ToSolidColorBrush(this string color)
        {
            return new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
        }

        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> items)
        {
            return new ObservableCollection<T>(items);
        }

        /// <summary>
        /// True when every item meets the condition (and for no items).
        /// </summary>
        public static bool TrueForEach<T>(this IEnumerable<T> items, Func<T, bool> condition)
        {
            return items.All(condition);
        }

        /// <summary>
        /// A command that runs this one and then the action, with the same parameter.
        /// </summary>
        public static ICommand Extend(this ICommand command, Action<object> then)
        {
            return new RelayCommand<object>(parameter =>
            {
                command.Execute(parameter);
                then(parameter);
            });
        }
    }
}
