/*
 * Moves the PageViewModelBase it is built with one page back, and keeps that screen's
 * PreviousPageEnabled flag in step with CurrentPage.
 */
using System;
using System.Windows.Input;

namespace Lorvomex.MF.Reports.Common.PaginationBase.Commands
{
    /// <summary>
    /// Shows the previous page. Asking whether it can run also sets the screen's PreviousPageEnabled.
    /// </summary>
    public class PreviousPageCommand : ICommand
    {
        private readonly PageViewModelBase _viewModel;

        public PreviousPageCommand(PageViewModelBase viewModel)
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
            // Page 1 gives false; any later page gives true, whatever TotalPages is.
            var enabled = _viewModel.CurrentPage > 1;
            if (_viewModel.PreviousPageEnabled != enabled)
            {
                _viewModel.PreviousPageEnabled = enabled;
                // Raised only on a change, so the re-query that follows finds the flag equal and
                // stops.
                CommandManager.InvalidateRequerySuggested();
            }

            return enabled;
        }

        public void Execute(object parameter)
        {
            if (!CanExecute(parameter)) return;
            _viewModel.CurrentPage--;
            // Refresh re-runs View_Filter for the now lower CurrentPage.
            _viewModel.ViewList?.View?.Refresh();
            CanExecute(parameter);
            // Leaving the last page turns NextPageEnabled back on.
            _viewModel.NextPageCommand?.CanExecute(parameter);
        }
    }
}
