/*
 * Holds the screen the shell shows and the way back. Commands and methods lead into it: a switch
 * by template or resource key, home, documentation checked against the document service, and a
 * selection screen the caller waits on until the user picks. The SelectedView setter keeps the
 * history. Show is the single point that changes the screen and resets ReturnCommand; GoBack and
 * HomeCommand call Show directly, so they add nothing to the history.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Common.Navigation;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Interface.IViewModel;
using Lorvomex.MF.Reports.Models;

namespace Lorvomex.MF.Reports.Core.Services
{
    /// <summary>
    /// Switches the screen the shell shows and keeps the way back: each switch puts the screen left
    /// on the history, the way back takes the last one off it, and switching to a screen already on
    /// it goes back to it; the home and login screens empty it. A new screen starts with the plain
    /// way back until it sets its own.
    /// </summary>
    public class NavigationService : ObservableObject, INavigationService
    {
        private readonly IViewsLocator _views;
        private readonly IDocumentService _documentService;
        private readonly IDialogService _dialogService;
        private readonly ILanguageManager _languageManager;
        /// <summary>
        /// The plain way back, kept so Show can restore it after a screen has replaced
        /// ReturnCommand with its own.
        /// </summary>
        private readonly ICommand _backCommand;
        private readonly List<NavigationDataTemplate> _history = new List<NavigationDataTemplate>();
        private NavigationDataTemplate _selectedView;
        private string _title;
        private ICommand _returnCommand;

        public NavigationService(IViewsLocator views, IDocumentService documentService, IDialogService dialogService, ILanguageManager languageManager)
        {
            _views = views;
            _documentService = documentService;
            _dialogService = dialogService;
            _languageManager = languageManager;
            _backCommand = new RelayCommand(GoBack);
            _returnCommand = _backCommand;
            // Takes a template, or a string looked up as a resource key; anything else, or an
            // unknown key, falls back to the current screen, which the setter ignores.
            SetViewCommand = new RelayCommand<object>(view =>
                SelectedView = view as NavigationDataTemplate ?? (view is string key ? Application.Current.Resources[key] as NavigationDataTemplate : null) ?? SelectedView);
            HomeCommand = new RelayCommand(() =>
            {
                // Home empties the history and shows the main screen without going through the
                // setter.
                _history.Clear();
                Show(_views.Main);
            });
        }

        public NavigationDataTemplate SelectedView
        {
            get => _selectedView;
            set
            {
                if (value == null || value == _selectedView) return;
                // Example: with history [A, B, C] and D shown, selecting B removes B and C, leaves
                // [A] and shows B, so back then leads to A; selecting a new E would instead push
                // D.
                var index = _history.IndexOf(value);
                // The home screen reached by login and the login screen start a new way back.
                if (value == _views.Main || value == Application.Current.Resources["LoginView"])
                    _history.Clear();
                else if (index >= 0)
                    _history.RemoveRange(index, _history.Count - index);
                else if (_selectedView != null)
                    _history.Add(_selectedView);
                Show(value);
            }
        }

        public string Title { get => _title; set => SetProperty(ref _title, value); }
        public bool FromWorkCard { get; set; }
        public ICommand SetViewCommand { get; }
        public ICommand ReturnCommand { get => _returnCommand; set => SetProperty(ref _returnCommand, value); }
        public ICommand HomeCommand { get; }

        /// <summary>
        /// The setup runs on the UI thread, then the caller checks every 100 ms until the selection
        /// screen clears IsActive, and gets Result when it is a T, otherwise default(T).
        /// </summary>
        public async Task<T> ShowSelectionView<T>(SelectionParam selectionParam, bool navigationButtonsEnabled, bool logoutEnabled)
        {
            ISelectionViewModel selection = null;
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                selection = Ioc.Default.GetRequiredService<ISelectionViewModel>();
                selection.ItemsSource = selectionParam.ItemSource;
                selection.FirstColumn = selectionParam.FirstColumn;
                selection.FirstColumnControlTemplate = selectionParam.FirstColumnItemTemplate;
                selection.ButtonTemplate = selectionParam.SelectionButtonTemplate;
                selection.ReturnFunc = selectionParam.ReturnFunc;
                selection.Columns = 4;
                // Result is cleared before the screen opens; if nothing sets it by the time
                // IsActive goes false, the caller gets default(T).
                selection.Result = null;
                selection.IsActive = true;
                SelectedView = _views.SelectionView;
                var shell = Ioc.Default.GetRequiredService<IShellViewModel>();
                shell.NaviagtionButtonsEnabled = navigationButtonsEnabled;
                shell.IsLogoutEnabled = logoutEnabled;
            });

            while (selection.IsActive)
                await Task.Delay(100);
            return selection.Result is T result ? result : default;
        }

        public void GoToDocumentation(GetDocumentationFor documentationFor, bool showWhenEmpty)
        {
            // The target is set before the check and stays set even when only the message is
            // shown.
            _documentService.SetGetDocumentationFor(documentationFor);
            if (!showWhenEmpty && !_documentService.DoesDocumentExists())
            {
                _dialogService.ShowMessage(_languageManager.MainManager.NoDocumentation);
                return;
            }

            SelectedView = _views.Documentation;
        }

        private void GoBack()
        {
            // With an empty history, back does nothing.
            if (_history.Count == 0) return;
            var previous = _history[_history.Count - 1];
            _history.RemoveAt(_history.Count - 1);
            Show(previous);
        }

        private void Show(NavigationDataTemplate view)
        {
            // Each shown screen starts with the plain way back; SetProperty on the field raises
            // the SelectedView change without running the setter's history rules.
            ReturnCommand = _backCommand;
            SetProperty(ref _selectedView, view, nameof(SelectedView));
        }
    }
}
