/*
 * Shows the document rows built from a list of items for an inventory issue, and lets the user
 * drop rows before confirming. The caller sets ItemsToDocument and View before the view loads.
 * Loaded asks the document service to turn the items into rows and wraps them in a new
 * CollectionViewSource. RemoveFromShoppingCart keeps ItemsToDocument and the shown rows in step,
 * and Close reports yes or no through the view's DialogResult.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorvomex.MF.Reports.Common;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Models.Document;
using Lorvomex.MF.Reports.Views.Views.InventoryDCOD;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

namespace Lorvomex.MF.Reports.Views.ViewModels.InventoryDCOD
{
    public class PreviewIssueInventoryDocumentViewModel : ObservableObject
    {
        #region Services
        private readonly IDocumentService _documentService;
        #endregion

        #region Views
        /// <summary>
        /// Set by the caller; Close uses it, so it must be assigned before any close command runs.
        /// </summary>
        public PreviewIssueInventoryDocumentView View;

        #endregion

        #region Commands
        public ICommand LoadedCommand { get; set; }

        public ICommand UnloadedCommand { get; set; }
        public ICommand CloseCommand { get; set; }

        public ICommand RemoveFromShoppingCartCommand { get; set; }

        /// <summary>
        /// The caller sets it before load, and removals edit it in place, so when the caller passes
        /// its own list, that list loses the removed items.
        /// </summary>
        public List<InfoToDocument> ItemsToDocument { get; set; }
        #endregion
        #region Properties 

        private CollectionViewSource _posDocumentCollection { get; set; }
        public CollectionViewSource PosDocumentCollection
        {
            get
            {
                return _posDocumentCollection;
            }

            set
            {
                _posDocumentCollection = value;
                OnPropertyChanged(nameof(PosDocumentCollection));
            }
        }

        private string _textHeaderInfo;
        public string TextHeaderInfo
        {
            get => _textHeaderInfo;
            set { _textHeaderInfo = value; OnPropertyChanged(nameof(TextHeaderInfo)); }
        }



        #endregion


        #region Constructor
        public PreviewIssueInventoryDocumentViewModel(IDocumentService documentService)
        {
            _documentService = documentService;

            LoadedCommand = new RelayCommand(Loaded);
            UnloadedCommand = new RelayCommand(Unloaded);
            CloseCommand = new RelayCommand<object>(Close);
            RemoveFromShoppingCartCommand = new RelayCommand<object>(RemoveFromShoppingCart);

        }

        #endregion

        #region Pivate methods

        private void Loaded()
        {
            // A new source is built on each load from the current ItemsToDocument, so items
            // removed earlier stay out of the rows.
            PosDocumentCollection = new CollectionViewSource();
            PosDocumentCollection.Source = _documentService.GetInfoAboutBom(ItemsToDocument).ToObservableCollection();
        }
        private void Unloaded()
        {

        }
        private void Close(object arg)
        {
            // Only "yes" and "no" set DialogResult; any other argument, or none, closes the view
            // without setting it.
            var str = arg as string;
            if (str != null)
            {
                if (str == "yes")
                    View.DialogResult = true;
                if (str == "no")
                    View.DialogResult = false;
            }
            View.Close();
        }
        private void RemoveFromShoppingCart(object arg)
        {
            if (arg != null)
            {
                var document = arg as DocumentPosInventory;
                if (document != null)
                {
                    // A row matches an item only when all four keys agree. For example, a row with
                    // ItemId 5, SourceSiteId 2, IdDelivery 7 and OrderId 9 matches the item with
                    // IdItem 5, IdSite 2, IdDelivery 7 and IdOrder 9. Only the first match on each
                    // side is used.
                    InfoToDocument itemToRemove = ItemsToDocument.FirstOrDefault(x => x.IdItem == document.ItemId && x.IdSite == document.SourceSiteId && x.IdDelivery == document.IdDelivery && x.IdOrder == document.OrderId);
                    List<DocumentPosInventory> posDocuments = (PosDocumentCollection.Source as IEnumerable<DocumentPosInventory>).ToList();
                    DocumentPosInventory posDocumentToRemove = posDocuments.FirstOrDefault(x => x.ItemId == document.ItemId && x.SourceSiteId == document.SourceSiteId && x.IdDelivery == document.IdDelivery && x.OrderId == document.OrderId);

                    // Nothing changes unless both sides have a match, so this method never edits
                    // the item list without the rows or the rows without the list.
                    if (itemToRemove != null && posDocumentToRemove != null)
                    {
                        ItemsToDocument.Remove(itemToRemove);
                        posDocuments.Remove(posDocumentToRemove);
                        // The rows are copied to a list, the match is removed from the copy, and
                        // the copy is set back as the new Source.
                        PosDocumentCollection.Source = posDocuments.ToObservableCollection();
                    }
                }
            }
        }


        #endregion
    }
}
