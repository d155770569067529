/*
 * Lists, per service or repository, the tags each one passes to MethodExecutor so that a failure
 * can name the method it came from. MethodExecutor writes the enum type's name, a dot and the
 * member's name before the arguments. For example, a throw tagged JobServiceMethod.AddNote is
 * traced as "JobServiceMethod.AddNote(…): …". Separate enums therefore keep like-named members
 * apart, and renaming a member changes the traced text.
 */
namespace Lorvomex.MF.Reports.Common
{
    // The method tags the services hand to their MethodExecutor.

    public enum BomRepositoryMethod
    {
        /// <summary>
        /// No member has an explicit value, so members are numbered 0, 1, 2 in written order;
        /// inserting one renumbers those after it, though the trace prints names, not numbers.
        /// </summary>
        AttachProduct,
        CanAttachProductToOrderBom,
        GetBomItems,
        GetDeliveries,
        GetIssueDocummentsForOrder,
        GetValuesForItems
    }

    /// <summary>
    /// A separate enum from BomRepositoryMethod, so the trace prefix tells the repository's
    /// failures from the service's.
    /// </summary>
    public enum BomServiceMethod
    {
        AreIssueDocumentsExists,
        GetDeliveriesByRwDocumentPosition,
        GetIncomeDocumentByTypeSerialNumber,
        GetIncomeDocumentByTypeSerialNumberId,
        GetIncomeDocumentForCorrection,
        GetQuantityAfterCorrection,
        GetTrashDocuments,
        MakeInventoryDocument
    }

    /// <summary>
    /// A single member: every call tagged from this enum is traced as
    /// CleanerServiceMethod.CleanSelectedOperation.
    /// </summary>
    public enum CleanerServiceMethod
    {
        CleanSelectedOperation
    }

    public enum DocumentServiceMethod
    {
        AddDocumentToDatabase,
        CreateIncomeCorrectionDocumentForSN,
        CreateIncomeDocumentForSN,
        CreateIssueDocumentCorrectionForSN,
        CreateIssueDocumentForSN,
        DoesDocumentExists,
        GetContractorCode,
        GetDocumentationForValue,
        GetDocumentsToCorrection,
        GetDocumentsToCorrectionByNumber,
        GetInfoAboutBom,
        GetInventoryDocumentType,
        GetOperationDocuments,
        GetOrderDocuments,
        GetOrderOperationDocuments,
        GetReceiptDocuments,
        GetReceiptOperationDocuments,
        GetReceiptOperationId,
        GetRepxDocuments,
        SetGetDocumentationFor,
        SetRepxDocuments
    }

    public enum InventoryServiceMethod
    {
        GetDeliveryWithQtyToReturnByBomIdAndSerialNumberId,
        GetErpSiteCodeById,
        GetSiteById,
        GetSites,
        GetSitesByIdtw,
        IsInventoryValid,
        ValidInventoryStates
    }

    public enum JobServiceMethod
    {
        AddNote,
        CheckIsCompleted,
        CheckOrderHistory,
        FiltrOperations,
        GetFinishedJob,
        GetJobStatesOnMachinesInOperation,
        GetMachineById,
        GetStartedJobWithWithFinshedJobAndPlanedJobById,
        GetStateOperationInfo,
        GetUserOperationByPlannedJobId,
        GetUserOperationListView,
        HasOperationPrecedesor,
        IsOperationFinished
    }

    public enum OrderBomServicesMethod
    {
        FindBomByCodeOrName,
        GetBomInfoBySerialNumberId,
        GetBomInfoToReturnBySerialNumberId,
        GetDeliveryInfoBySiteIdAndItemId,
        GetInfoNumberSerial,
        GetItemQtyFromRecipeBom,
        GetNumberSerial,
        GetOrderOneNumberSerial
    }

    public enum OrderServiceMethod
    {
        ChangeDueDate,
        ChangeOrderStatus,
        CheckFinishedStartedJobExist,
        CheckIncomDocExists,
        CheckOrderStatus,
        GetOrderByNumber,
        GetOrderStatus,
        GetOrderTrashes,
        GetOrdersToSelect,
        GetOrderWithAllDependencies,
        SetQtyProduced
    }

    public enum ProductsRepositoryMethod
    {
        GetProductsQueryable,
        GetUnitItemPriceWGForRecipt
    }

    public enum ReportServicesMethod
    {
        GetMakedQuantity,
        StopOperation,
        TryStartOperation
    }

    /// <summary>
    /// The GetSetting members pair one-for-one with the first group of names in Defs; nothing in
    /// the code ties the two lists together, so a new setting needs an entry in both.
    /// </summary>
    public enum SettingsServiceMethod
    {
        CanDocBuffor,
        GetPMFSetting,
        GetProductionSetting,
        GetSettingAllowMultiSession,
        GetSettingAskForProductLabelPrint,
        GetSettingAutomaticLogoutAfterOperationStart,
        GetSettingCanSelectUnassignedMachines,
        GetSettingCanStartNewOperationWhenPrecedesorIsNotFinished,
        GetSettingHideGoodAndBadQuantityFields,
        GetSettingLengthOfRFID,
        GetSettingPrefixOfRFID,
        GetSettingPresentationBomItem,
        GetSettingPrinterSelectionEnabled,
        GetSettingRequireGoodOrBadQuantity,
        GetSettingRequireNotes,
        GetSettingResolution,
        GetSettingShowTaskBar,
        GetSettingShowWorkerCodeOnDocuments,
        GetSettingUserOperationsViewType,
        GetSettingWorkWithExternalKeyboard,
        GetSettingWorkWithMouse
    }

    public enum UserPermissionServiceMethod
    {
        CheckPermission,
        HasUserPermissionToInventory
    }

    /// <summary>
    /// JobServiceMethod also has an AddNote tag; the enum name in the trace shows which service
    /// failed.
    /// </summary>
    public enum WorkerNotesServiceMethod
    {
        AddNoteToFinishedJob,
        GetAllNotesOperation,
        GetNotes
    }
}
