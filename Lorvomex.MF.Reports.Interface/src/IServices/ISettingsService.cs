/*
 * Declares typed getters for panel settings, one value per GetSetting call. The last three read by
 * a definition string and give a panel settings row, a production settings row or a bool.
 */
namespace Lorvomex.MF.Reports.Interface.IServices
{
    using Lorvomex.MF.Reports.Entities;
    using Lorvomex.MF.Reports.Models;

    public interface ISettingsService
    {
        Resolution GetSettingResolution();
        PresentationBomItem GetSettingPresentationBomItem();
        UserOperationsViewType GetSettingUserOperationsViewType();
        bool GetSettingAskForProductLabelPrint();
        bool GetSettingCanSelectUnassignedMachines();
        bool GetSettingCanStartNewOperationWhenPrecedesorIsNotFinished();
        bool GetSettingPrinterSelectionEnabled();
        bool GetSettingShowTaskBar();
        bool GetSettingShowWorkerCodeOnDocuments();
        bool GetSettingWorkWithExternalKeyboard();
        bool GetSettingWorkWithMouse();
        /// <summary>
        /// RFID input is described by two settings, this length and the prefix below.
        /// </summary>
        int GetSettingLengthOfRFID();
        string GetSettingPrefixOfRFID();
        bool GetSettingAllowMultiSession();
        bool GetSettingRequireGoodOrBadQuantity();
        bool GetSettingHideGoodAndBadQuantityFields();
        bool GetSettingAutomaticLogoutAfterOperationStart();
        bool GetSettingRequireNotes();
        /// <summary>
        /// Both row lookups return entities, not single values.
        /// </summary>
        ProductionPanelSettings GetPMFSetting(string definition);
        ProductionSysSettings GetProductionSetting(string definition);
        bool CanDocBuffor(string definition);
    }
}
