using System;
using System.Collections.Generic;
using System.Windows;
using Lorvomex.MF.Reports.Common.Navigation;

namespace Lorvomex.MF.Reports.Interface.IViewModel
{
    /// <summary>
    /// The selection screen: the caller fills it, then waits until IsActive turns false and reads
    /// Result (null when the worker left without choosing).
    /// </summary>
    public interface ISelectionViewModel
    {
        IEnumerable<object> ItemsSource { get; set; }
        int Columns { get; set; }
        int FirstColumn { get; set; }
        DataTemplate FirstColumnControlTemplate { get; set; }
        DataTemplate ButtonTemplate { get; set; }
        Func<List<object>, NavigationDataTemplate> ReturnFunc { get; set; }
        object Result { get; set; }
        bool IsActive { get; set; }
    }
}
