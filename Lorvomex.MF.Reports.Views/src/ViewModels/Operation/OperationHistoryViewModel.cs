using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Views.Views.Operation;
using System.Windows.Input;

// OperationHistoryView - Historia operacji.
namespace Lorvomex.MF.Reports.Views.ViewModels.Operation
{
    /// <summary>
    /// Screen for operation history; its load and unload handlers do nothing, so it only exposes
    /// the language manager and the order whose history the view lists.
    /// </summary>
    public class OperationHistoryViewModel : ObservableObject
    {
        #region Common

        // Indeks widoku.
        public OperationHistoryView View;

        public OperationHistoryViewModel(ILanguageManager languageManager, IOrderRepository orderRepository)
        {
            LanguageManager = languageManager;
            OrderRepository = orderRepository;

            LoadedCommand = new RelayCommand(Loaded);
            UnloadedCommand = new RelayCommand(Unloaded);
        }

        //Obsługa zdarzeń widoku.

        public ICommand LoadedCommand { get; set; }
        public ICommand UnloadedCommand { get; set; }

        // Język.
        public ILanguageManager LanguageManager { get; }

        // Zlecenie, którego historię pokazuje widok.
        public IOrderRepository OrderRepository { get; }

        // Załadowanie.
        private void Loaded()
        {

        }

        // Przed odładowaniem.
        private void Unloaded()
        {

        }
        #endregion
    }
}
