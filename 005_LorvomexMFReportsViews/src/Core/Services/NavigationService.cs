using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorvomex.MF.Reports.Common.Navigation;
using Lorvomex.MF.Reports.Interface.ILocator;

namespace Lorvomex.MF.Reports.Core.Services
{
    /// <summary>
    /// Switches the screen the shell shows. Each switch remembers the screen left, and the way back
    /// returns to it until the new screen sets its own ReturnCommand.
    /// </summary>
    public class NavigationService : ObservableObject, INavigationService
    {
        private readonly IViewsLocator _views;
        private readonly ICommand _backCommand;
        private NavigationDataTemplate _selectedView;
        private NavigationDataTemplate _previousView;
        private string _title;
        private ICommand _returnCommand;

        public NavigationService(IViewsLocator views)
        {
            _views = views;
            _backCommand = new RelayCommand(() => SetView(_previousView));
            _returnCommand = _backCommand;
            SetViewCommand = new RelayCommand<object>(SetView);
            HomeCommand = new RelayCommand(() => SetView(_views.Main));
        }

        public NavigationDataTemplate SelectedView { get => _selectedView; set => SetProperty(ref _selectedView, value); }
        public string Title { get => _title; set => SetProperty(ref _title, value); }
        public bool FromWorkCard { get; set; }
        public ICommand SetViewCommand { get; }
        public ICommand ReturnCommand { get => _returnCommand; set => SetProperty(ref _returnCommand, value); }
        public ICommand HomeCommand { get; }

        private void SetView(object view)
        {
            var target = view as NavigationDataTemplate ?? (view is string key ? Application.Current.Resources[key] as NavigationDataTemplate : null);
            if (target == null) return;
            _previousView = SelectedView;
            ReturnCommand = _backCommand;
            SelectedView = target;
        }
    }
}
