/*
 * Drives BomService.MakeInventoryDocument through issue, receipt, scrap receipt, correction and
 * return requests, and checks ProductsRepository's choice of receipt unit. NewService builds a
 * service around a selected order holding the given BOM lines and hand-written fakes; the fake
 * document service counts how often a document type was asked for and how often positions were
 * recorded. Requests that fail validation must be refused with a language-manager message before
 * any document type is asked for; requests that pass reach the integration service, whose refusal
 * message must come back unchanged with nothing recorded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Sage.PL.Manufacturing.Common;
using Sage.PL.Manufacturing.Integration.Model;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Entities;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Models;
using Lorvomex.MF.Reports.Models.Attachment;
using Lorvomex.MF.Reports.Models.Delivery;
using Lorvomex.MF.Reports.Models.Document;
using Lorvomex.MF.Reports.Models.Order;
using Lorvomex.MF.Reports.Models.Site;
using Lorvomex.MF.Reports.Models.Trash;
using Lorvomex.MF.Reports.Models.Utils;
using Lorvomex.MF.Reports.Repository.ObsoleteRepository;
using Lorvomex.MF.Reports.Services;
using Xunit;

namespace Lorvomex.MF.Reports.Tests.Services
{
    public class StockDocumentTests
    {
        /// <summary>
        /// Asks the integration service directly for an issue document with empty arguments and
        /// keeps the message of its refusal, so the tests compare with whatever text the
        /// integration gives rather than a copied literal.
        /// </summary>
        private static readonly string NotInstalled = GlobalIntegration.IntegrationService
            .CreateIssueDocument(null, new InventoryDocument(), 0, null, null, false, 0, null, 0).Message;

        /// <summary>
        /// A return opens a ProductionDbContext (reading nothing when nothing was issued), so EF
        /// takes the offline configuration that ProductionDbContextTests sets, whichever runs first.
        /// </summary>
        static StockDocumentTests() => RuntimeHelpers.RunClassConstructor(typeof(Data.ProductionDbContextTests).TypeHandle);

        [Fact]
        public void Issue_RefusedByTheIntegration_GivesItsMessageAndRecordsNothing()
        {
            // The line to issue asks for 4 units of product 11 from inventory 2, split onto one
            // delivery that also releases 4.
            var line = new BomItem
            {
                Id = 3,
                Product = new Product { HMID = 11, ItemCode = "M1", UoM = "szt" },
                SelectedInventory = new InventoryState { InventoryID = 2, InventoryCode = "MAG" },
                QuantityToRelease = 4,
                Deliveries = new ObservableCollection<Delivery> { new Delivery { Id = 5, ProductState = 10, QuantityToRelease = 4 } }
            };
            var documents = new FakeDocumentService();
            var service = NewService(documents, new BomItem { BomItemState = BomItemState.New }, line);

            var result = service.MakeInventoryDocument(new MakeInventoryDocumentParam(StockDocKind.IN));

            // A refusal from the integration must reach the caller unchanged, with the second item
            // of the result empty.
            Assert.False(result.Item1.IsSuccess);
            Assert.Equal(NotInstalled, result.Item1.MessageToUser);
            Assert.Empty(result.Item2);
            // Recorded stays 0 because AddDocumentToDatabase is never called, and the line keeps
            // its 4 to release, so a refused issue changes nothing the test can see.
            Assert.Equal(0, documents.Recorded);
            Assert.Equal(4, line.QuantityToRelease);
        }

        [Fact]
        public void ScrapReceipt_RefusedByTheIntegration_GivesItsMessageAndRecordsNothing()
        {
            var documents = new FakeDocumentService();
            var service = NewService(documents);
            // The scrap receipt carries its quantity of 2.5 in the constructor and the item, unit,
            // order and target site in TrashItem; NewService is given no BOM lines.
            var param = new MakeInventoryDocumentParam(StockDocKind.PZM, 2.5m)
            {
                IsTrashIncome = true,
                TrashItem = new Trash { Id = 4, OrderId = 7, ItemId = 12, ItemUoM = "kg", DestSiteId = 2 }
            };

            var result = service.MakeInventoryDocument(param);

            Assert.False(result.Item1.IsSuccess);
            Assert.Equal(NotInstalled, result.Item1.MessageToUser);
            Assert.Equal(0, documents.Recorded);
        }

        [Fact]
        public void Issue_WithNothingToIssue_IsRefusedBeforeTheIntegration()
        {
            var documents = new FakeDocumentService();
            // The New item carries a quantity of 1 but no product, and the item with Id 3 has a
            // product and an inventory but nothing to release; the request is still expected to be
            // refused as having no products indicated.
            var service = NewService(documents, new BomItem { BomItemState = BomItemState.New, QuantityToRelease = 1 },
                new BomItem { Id = 3, Product = new Product(), SelectedInventory = new InventoryState() });

            var result = service.MakeInventoryDocument(new MakeInventoryDocumentParam(StockDocKind.IN));

            Assert.Equal(new LanguageManager().CommonManager.NoProductsAreIndicated, result.Item1.MessageToUser);
            // TypesAsked staying 0 shows this check runs before any document type is requested.
            Assert.Equal(0, documents.TypesAsked);
        }

        [Fact]
        public void Receipt_RefusedByTheIntegration_GivesItsMessageAndRecordsNothing()
        {
            var documents = new FakeDocumentService();

            // A receipt of 3 has nothing to fail validation on, so it reaches the integration and
            // gets its refusal.
            var result = NewService(documents).MakeInventoryDocument(new MakeInventoryDocumentParam(StockDocKind.INVENTORY_RECEIPT, 3));

            Assert.False(result.Item1.IsSuccess);
            Assert.Equal(NotInstalled, result.Item1.MessageToUser);
            Assert.Equal(0, documents.Recorded);
        }

        [Fact]
        public void Receipt_OfNothing_AndCorrection_OfNoDocument_AreRefusedBeforeTheIntegration()
        {
            var documents = new FakeDocumentService();
            var service = NewService(documents);
            var language = new LanguageManager().CommonManager;

            // A receipt quantity of zero is refused with the greater-than-zero message.
            Assert.Equal(language.TheAcceptableQuantityMustBeGreaterThanZero,
                service.MakeInventoryDocument(new MakeInventoryDocumentParam(StockDocKind.INVENTORY_RECEIPT, 0)).Item1.MessageToUser);
            // A correction constructed with a null document is refused for having no document to
            // correct.
            Assert.Equal(language.TheDocumentToBeCorrectedHasNotBeenSelected,
                service.MakeInventoryDocument(new MakeInventoryDocumentParam(StockDocKind.InventoryIncomeCorrection, 1, null)).Item1.MessageToUser);
            // Neither refusal may ask for a document type, so both checks come before the
            // integration step.
            Assert.Equal(0, documents.TypesAsked);
        }

        [Fact]
        public void Return_OfMoreThanWasIssued_IsRefusedBeforeTheIntegration()
        {
            var documents = new FakeDocumentService();
            // The item has 2 to return but no deliveries, so the return exceeds what was issued.
            var line = new BomItem { Id = 3, Product = new Product { ItemName = "Śruba" }, SelectedInventory = new InventoryState(), QtyToCorrection = 2 };

            var result = NewService(documents, line).MakeInventoryDocument(new MakeInventoryDocumentParam(new[] { line }, StockDocKind.InventoryCorrect, null));

            // The refusal text is the language-manager message, a space and the item's name, so
            // the user sees which item was over-returned.
            Assert.Equal($"{new LanguageManager().CommonManager.TheQuantityToReturnIsGreaterThanTheQuantityIssued} Śruba", result.Item1.MessageToUser);
            Assert.Equal(0, documents.TypesAsked);
        }

        [Theory]
        [InlineData(null, "szt", 1)]
        [InlineData(1, "opak", 12)]
        [InlineData(2, "szt", 1)]
        [InlineData(3, "pal", 480)]
        public void ReceiptUnit_IsTheSelectedUnitWithItsConverter_OrTheProductsOwn(int? selected, string unit, int converter)
        {
            var product = new Product { UoM = "szt", UoMAdd1 = "opak", UoMAdd1Converter = 12, UoMAdd2 = "kart", UoMDef = "pal", UoMDefConverter = 480 };
            // The real ProductsRepository is used here, since the fake one handed to BomService
            // throws for these two methods.
            var products = new ProductsRepository();

            // Selection null falls back to the base unit with converter 1, 1 picks UoMAdd1 with
            // its 12, and 3 picks UoMDef with its 480; the converter is read for the same
            // selection.
            Assert.Equal(unit, products.GetSelectedUoM(selected, product));
            Assert.Equal(converter, products.GetSelectedUoMConverter(selected, product));
        }

        private static BomService NewService(FakeDocumentService documents, params BomItem[] lines)
        {
            // Order 7 with order type 1 and finished product 12 becomes the selected order,
            // holding the given lines as its BOM items in the order given.
            var orders = new OrderRepository
            {
                SelectedOrder = new Order
                {
                    ID = 7,
                    DocNumber = "ZP/7",
                    OrderType = new OrderType { ID = 1 },
                    ProductView = new Product { HMID = 12, ItemCode = "W1", UoM = "szt" },
                    BomItems = new ObservableCollection<BomItem>(lines)
                }
            };
            // A selected user with code P1 is present for the service to read; the fake settings
            // answer true for showing the worker code on documents.
            var users = new UserRepository(null, new LanguageManager()) { SelectedUser = new Models.User.User { Code = "P1" } };
            // Every collaborator is a fake except the order and user repositories, which are real
            // instances holding fixed selections.
            return new BomService(orders, users, new FakeProductsRepository(), documents, new FakeInventoryService(), new FakeSettingsService(), new LanguageManager());
        }

        /// <summary>
        /// Counts calls to the two members the tests check and throws NotSupportedException from
        /// every other member, so an unexpected call surfaces as an error instead of passing
        /// silently.
        /// </summary>
        private class FakeDocumentService : IDocumentService
        {
            public int Recorded { get; private set; }
            public int TypesAsked { get; private set; }

            public bool AddDocumentToDatabase(List<ProductionInventory> documentPositions)
            {
                // Counts each call; the tests expect 0, since no refused document may reach the
                // production tables.
                Recorded++;
                return true;
            }

            public VExtStockDocTypes GetInventoryDocumentType(DockType dockType, int orderTypeId)
            {
                TypesAsked++;
                // Gives a type whose Code is just the name of the requested kind, with no other
                // fields set.
                return new VExtStockDocTypes { Code = dockType.ToString() };
            }

            /// <summary>
            /// An empty contractor code for any order.
            /// </summary>
            public string GetContractorCode(int orderId) => string.Empty;

            public IEnumerable<DocumentInventory> GetDocumentsToCorrection(int orderId, int idtw) => throw new NotSupportedException();
            public IEnumerable<DocumentInventory> GetDocumentsToCorrectionByNumber(int orderId, int idtw, int numberId) => throw new NotSupportedException();
            public IEnumerable<DocumentPosInventory> GetInfoAboutBom(List<InfoToDocument> itemsToDocument) => throw new NotSupportedException();
            public Tuple<bool, List<int>> CreateIssueDocumentForSN(List<InfoToDocument> itemsToDocument, int serialNumberId, string description, bool bufor) => throw new NotSupportedException();
            public Tuple<bool, int> CreateIncomeDocumentForSN(DocumentIncome documentIncome, NumberSerial numberSerial, Order order, bool bufor, string countryOfOrygin = "") => throw new NotSupportedException();
            public Tuple<bool, int> CreateIncomeCorrectionDocumentForSN(DocumentIncomeCorrection documentIncomeCorrection, bool bufor) => throw new NotSupportedException();
            public Tuple<bool, List<int>> CreateIssueDocumentCorrectionForSN(List<InfoToDocumentCorrection> itemsToDocument, int numerSerialId, string description, bool bufor) => throw new NotSupportedException();
            public ICollection<DocumentBase> GetReceiptDocuments(int? receiptId) => throw new NotSupportedException();
            public ICollection<DocumentBase> GetOrderDocuments(int? orderId) => throw new NotSupportedException();
            public ICollection<DocumentBase> GetOperationDocuments(Expression<Func<ProductionOperationAttachments, bool>> predicate) => throw new NotSupportedException();
            public ICollection<DocumentBase> GetOrderOperationDocuments(Expression<Func<ProductionOrderOperationAttachments, bool>> predicate) => throw new NotSupportedException();
            public ICollection<DocumentBase> GetReceiptOperationDocuments(Expression<Func<ProductionReceiptOperationAttachments, bool>> predicate) => throw new NotSupportedException();
            public bool DoesDocumentExists() => throw new NotSupportedException();
            public GetDocumentationFor GetDocumentationForValue() => throw new NotSupportedException();
            public void SetGetDocumentationFor(GetDocumentationFor value) => throw new NotSupportedException();
            public int GetReceiptOperationId() => throw new NotSupportedException();
            public List<RepxItem> GetRepxDocuments() => throw new NotSupportedException();
            public void SetRepxDocuments(List<RepxItem> repxItems) => throw new NotSupportedException();
        }

        private class FakeProductsRepository : IProductsRepository
        {
            /// <summary>
            /// A price of 0 for any order's receipt.
            /// </summary>
            public decimal GetUnitItemPriceWGForRecipt(int orderId) => 0;

            public IEnumerable<ProductionInventoryItem> GetProductsQueryable(Expression<Func<ProductionInventoryItem, bool>> predicate) => throw new NotSupportedException();
            public string GetSelectedUoM(int? uoMSelected, Product product) => throw new NotSupportedException();
            public decimal GetSelectedUoMConverter(int? uoMSelected, Product product) => throw new NotSupportedException();
        }

        private class FakeInventoryService : IInventoryService
        {
            /// <summary>
            /// Every inventory id maps to the code MAG, the same code the issued line's inventory
            /// carries.
            /// </summary>
            public string GetErpSiteCodeById(int? inventoryId) => "MAG";

            public bool IsInventoryValid(int inventoryId) => throw new NotSupportedException();
            public IEnumerable<Site> GetSites() => throw new NotSupportedException();
            public Site GetSiteById(int siteId) => throw new NotSupportedException();
            public IEnumerable<BomSite> GetSitesByIdtw(int idtw) => throw new NotSupportedException();
            public IEnumerable<DeliveryToReturn> GetDeliveryWithQtyToReturnByBomIdAndSerialNumberId(int bomitemId, int serialNumberId) => throw new NotSupportedException();
            public FeedbackMessage ValidInventoryStates(IEnumerable<BomItem> bomItems, int inventoryId) => throw new NotSupportedException();
        }

        private class FakeSettingsService : ISettingsService
        {
            /// <summary>
            /// Answers for the document paths: no buffering, show the worker code, and no
            /// production setting (null).
            /// </summary>
            public bool CanDocBuffor(string definition) => false;
            public bool GetSettingShowWorkerCodeOnDocuments() => true;
            public ProductionSysSettings GetProductionSetting(string definition) => null;

            public Resolution GetSettingResolution() => throw new NotSupportedException();
            public PresentationBomItem GetSettingPresentationBomItem() => throw new NotSupportedException();
            public UserOperationsViewType GetSettingUserOperationsViewType() => throw new NotSupportedException();
            public bool GetSettingAskForProductLabelPrint() => throw new NotSupportedException();
            public bool GetSettingCanSelectUnassignedMachines() => throw new NotSupportedException();
            public bool GetSettingCanStartNewOperationWhenPrecedesorIsNotFinished() => throw new NotSupportedException();
            public bool GetSettingPrinterSelectionEnabled() => throw new NotSupportedException();
            public bool GetSettingShowTaskBar() => throw new NotSupportedException();
            public bool GetSettingWorkWithExternalKeyboard() => throw new NotSupportedException();
            public bool GetSettingWorkWithMouse() => throw new NotSupportedException();
            public int GetSettingLengthOfRFID() => throw new NotSupportedException();
            public string GetSettingPrefixOfRFID() => throw new NotSupportedException();
            public bool GetSettingAllowMultiSession() => throw new NotSupportedException();
            public bool GetSettingRequireGoodOrBadQuantity() => throw new NotSupportedException();
            public bool GetSettingHideGoodAndBadQuantityFields() => throw new NotSupportedException();
            public bool GetSettingAutomaticLogoutAfterOperationStart() => throw new NotSupportedException();
            public bool GetSettingRequireNotes() => throw new NotSupportedException();
            public ProductionPanelSettings GetPMFSetting(string definition) => throw new NotSupportedException();
        }
    }
}
