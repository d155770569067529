/*
 * Moves the PageViewModelBase it is built with one page forward, and keeps that screen's
 * NextPageEnabled flag in step with CurrentPage and TotalPages.
 */
using System;
using System.Windows.Input;

namespace Lorvomex.MF.Reports.Common.PaginationBase.Commands
{
    /// <summary>
    /// Shows the next page. Asking whether it can run also sets the screen's NextPageEnabled.
    /// </summary>
    public class NextPageCommand : ICommand
    {
        private readonly PageViewModelBase _viewModel;

        public NextPageCommand(PageViewModelBase viewModel)
        {
            _viewModel = viewModel;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter)
        {
            // Page 3 of 3 gives false; page 2 of 3 gives true.
            var enabled = _viewModel.CurrentPage < _viewModel.TotalPages;
            if (_viewModel.NextPageEnabled != enabled)
            {
                _viewModel.NextPageEnabled = enabled;
                // Raised only on a change, so the re-query that follows finds the flag already
                // equal and stops.
                CommandManager.InvalidateRequerySuggested();
            }

            return enabled;
        }

        public void Execute(object parameter)
        {
            if (!CanExecute(parameter)) return;
            _viewModel.CurrentPage++;
            // Refresh re-runs View_Filter, which now admits only the new page's items.
            _viewModel.ViewList?.View?.Refresh();
            // Both buttons' flags are recomputed; going from page 1 to page 2 turns
            // PreviousPageEnabled on.
            CanExecute(parameter);
            _viewModel.PreviousPageCommand?.CanExecute(parameter);
        }
    }
}
