using System;
using System.Collections.Generic;
using System.Windows;
using Lorvomex.MF.Reports.Common.Navigation;

namespace Lorvomex.MF.Reports.Models
{
    /// <summary>
    /// What the selection screen shows: its items, the templates of its buttons and of an optional
    /// first column, and the screen to go back to.
    /// </summary>
    public class SelectionParam
    {
        public SelectionParam(Func<List<object>, NavigationDataTemplate> returnFunc)
        {
            ReturnFunc = returnFunc;
        }

        public Func<List<object>, NavigationDataTemplate> ReturnFunc { get; }
        public IEnumerable<object> ItemSource { get; set; }
        public int FirstColumn { get; set; }
        public DataTemplate FirstColumnItemTemplate { get; set; }
        public DataTemplate SelectionButtonTemplate { get; set; }
    }
}
