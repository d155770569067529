namespace Lorvomex.MF.Reports.Common
{
    // The method tags the services hand to their MethodExecutor.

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

    public enum WorkerNotesServiceMethod
    {
        AddNoteToFinishedJob,
        GetAllNotesOperation,
        GetNotes
    }
}
