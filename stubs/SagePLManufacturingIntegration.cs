// Stand-in for the ERP's integration library (Sage.PL.Manufacturing.Integration): the ERP is a host
// this machine lacks. Every call that writes answers with a Failure saying the integration is not
// installed, so nothing is ever written to the ERP; GetContractorCodeFromSalesOrders answers an
// empty contractor code.
using System;
using System.Collections.Generic;
using Sage.PL.Manufacturing.Integration.Model;
using Sage.PL.Manufacturing.Integration.Model.Enums;
using Sage.PL.Manufacturing.Integration.Model.Reservation;
using Sage.PL.Manufacturing.Integration.Utils;
using Sage.PL.Manufacturing.Integration.Utils.Result;

namespace Sage.PL.Manufacturing.Integration.Services
{
    public class IntegrationService
    {
        private static IResult NotInstalled() => new Failure("Integracja z systemem ERP nie jest zainstalowana: dokument nie został zapisany.");

        public IResult CreateIssueDocument(string connectionString, InventoryDocument document, int orderId, string orderNumber,
            string source, bool buffer, int userId, string description, int receiptGroup) => NotInstalled();

        public IResult CreateIncomeDocument(string connectionString, InventoryDocument document, int orderId, string orderNumber,
            DocumentNumberInfo documentNumberInfo, string source, bool buffer, string serialNumber, int userId, string description,
            int receiptGroup, string countryOfOrigin) => NotInstalled();

        public IResult CreateIncomeCorrectionDocument(string connectionString, InventoryDocument document, int orderId, string source,
            string orderNumber, int correctedDocumentId, bool buffer, int userId, string description) => NotInstalled();

        public IResult CreateIssueCorrectionDocument(string connectionString, InventoryDocument document, int orderId, string source,
            string orderNumber, int correctedDocumentId, bool buffer, string description) => NotInstalled();

        public IResult CreateOrUpdateResrvation(string connectionString, ReservationDocument reservation, int reservationId) => NotInstalled();

        public IResult UpdateReservation(int reservationId, ReservationDelivery delivery) => NotInstalled();

        public string GetContractorCodeFromSalesOrders(string connectionString, int orderId) => string.Empty;
    }
}

namespace Sage.PL.Manufacturing.Integration.Utils.Result
{
    public interface IResult
    {
        string Message { get; }
    }

    public class Success : IResult
    {
        public object ReturnValue { get; set; }
        public string Message { get; set; }
    }

    public class Failure : IResult
    {
        public Failure(string message) => Message = message;
        public string Message { get; }
    }
}

namespace Sage.PL.Manufacturing.Integration.Utils
{
    public class DocumentNumberInfo
    {
    }
}

namespace Sage.PL.Manufacturing.Integration.Model.Enums
{
    public enum IsAfterCorrection { No, Yes }

    public enum CorrectionType { Document }
}

namespace Sage.PL.Manufacturing.Integration.Model
{
    public class InventoryDocument
    {
        public string InventoryCode { get; set; }
        public string DocumentType { get; set; }
        public string ReceivedBy { get; set; }
        public string ContractorCode { get; set; }
        public int? CorrectionToID { get; set; }
        public List<InventoryDocumentPosition> DocumentPositions { get; set; } = new List<InventoryDocumentPosition>();
    }

    public class InventoryDocumentPosition
    {
        public int Id { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public int ProductId { get; set; }
        public int? BOMLineID { get; set; }
        public string UnitOfMeasure { get; set; }
        public IntegrationDelivery Delivery { get; set; }
        public List<IntegrationDelivery> Deliveries { get; set; }
        public int? IDPoz { get; set; }
        public int? IDPozKoryg { get; set; }
        public decimal OriginalQuantity { get; set; }
        public decimal ToCorrectionQuantity { get; set; }
        public IntegrationPositionCorrectionInfo PositionCorrectionInfo { get; set; }
    }

    public class IntegrationDelivery
    {
        public int? DeliveryId { get; set; }
        public string DeliveryName { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public int? SiteId { get; set; }
    }

    public class IntegrationPositionCorrectionInfo
    {
        public IntegrationPositionCorrectionInfo(IsAfterCorrection isAfterCorrection) => IsAfterCorrection = isAfterCorrection;

        public int Id { get; set; }
        public int CorrectionToLp { get; set; }
        public CorrectionType CorrectionType { get; set; }
        public IsAfterCorrection IsAfterCorrection { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public string UnitOfMeasure { get; set; }
    }

    public static class DocumentsResultsInfo
    {
        public class PositionInfo
        {
            public int DocumentPositionId { get; set; }
        }

        public class IssueDocumentInfo
        {
            public int StockDocumentId { get; set; }
            public List<Tuple<int, PositionInfo>> LpToPositionInfoList { get; set; } = new List<Tuple<int, PositionInfo>>();
        }

        public class IncomeDocumentInfo
        {
            public int StockDocumentId { get; set; }
            public int StockDocLineId { get; set; }
        }
    }
}

namespace Sage.PL.Manufacturing.Integration.Model.Reservation
{
    public class ReservationDelivery
    {
        public int IdDW { get; set; }
        public double Qty { get; set; }
    }

    public class ResrvationInfoFromProduction
    {
        public int IdRz { get; set; }
        public int IdDw { get; set; }
        public int IdZp { get; set; }
        public int IdMz { get; set; }
        public double Qty { get; set; }
    }

    public class ReservationSalesOrder
    {
        public int Id { get; set; }
        public int IdZP { get; set; }
        public decimal Qty { get; set; }
    }

    public class ReservationDocument
    {
        public DateTime Date { get; set; }
        public DateTime DueDate { get; set; }
        public int Idtw { get; set; }
        public int IdSite { get; set; }
        public int IdZP { get; set; }
        public int IdZO { get; set; }
        public int TypeRz { get; set; }
        public int IdKH { get; set; }
        public List<ReservationDelivery> Deliveries { get; set; }
    }
}
