/*
 * Names the settings the program looks up, as string constants whose values spell out each
 * member's own name letter for letter. ProductionDbContext keys MF.ProductionPanelSettings by Name
 * and MF.ProductionSysSettings by Key, so each constant picks out at most one row of its table.
 * Because the members are const, their values are compiled into every assembly that uses them.
 * Changing a value therefore takes a rebuild of those callers, and a value that no longer matches
 * the stored text finds no row.
 */
namespace Lorvomex.MF.Reports.Common
{
    /// <summary>
    /// Setting keys: the names stored in MF.ProductionPanelSettings.Name (panel settings) and the
    /// keys stored in MF.ProductionSysSettings.Key (system settings).
    /// </summary>
    public static class Defs
    {
        /// <summary>
        /// Each of the eighteen names from here down to RequireNotes has a like-named GetSetting
        /// tag in SettingsServiceMethod; RFID_Length and RFID_Prefix pair with
        /// GetSettingLengthOfRFID and GetSettingPrefixOfRFID.
        /// </summary>
        public const string Resolution = "Resolution";
        public const string PresentationBomItem = "PresentationBomItem";
        public const string UserOperationsViewType = "UserOperationsViewType";
        public const string AskForProductLabelPrint = "AskForProductLabelPrint";
        public const string CanSelectUnassignedMachines = "CanSelectUnassignedMachines";
        public const string CanStartNewOperationWhenPrecedesorIsNotFinished = "CanStartNewOperationWhenPrecedesorIsNotFinished";
        public const string PrinterSelectionEnabled = "PrinterSelectionEnabled";
        public const string ShowTaskBar = "ShowTaskBar";
        public const string ShowWorkerCodeOnDocuments = "ShowWorkerCodeOnDocuments";
        public const string WorkWithExternalKeyboard = "WorkWithExternalKeyboard";
        public const string WorkWithMouse = "WorkWithMouse";
        public const string RFID_Length = "RFID_Length";
        public const string RFID_Prefix = "RFID_Prefix";
        public const string AllowMultiSession = "AllowMultiSession";
        public const string RequireGoodOrBadQuantity = "RequireGoodOrBadQuantity";
        public const string HideGoodAndBadQuantityFields = "HideGoodAndBadQuantityFields";
        public const string AutomaticLogoutAfterOperationStart = "AutomaticLogoutAfterOperationStart";
        public const string RequireNotes = "RequireNotes";

        /// <summary>
        /// These five keep the upper-case, underscored spelling in their values as well, so a
        /// lookup sends exactly this text.
        /// </summary>
        public const string SETTINGS_MANUFACTURE_DOCTOBUFOR = "SETTINGS_MANUFACTURE_DOCTOBUFOR";
        public const string SETTINGS_MANUFACTURE_INCOMETOBUFOR = "SETTINGS_MANUFACTURE_INCOMETOBUFOR";
        public const string SETTINGS_MANUFACTURE_INCOMECORRECTIONTOBUFOR = "SETTINGS_MANUFACTURE_INCOMECORRECTIONTOBUFOR";
        public const string SETTINGS_MANUFACTURE_ISSUETOBUFOR = "SETTINGS_MANUFACTURE_ISSUETOBUFOR";
        public const string SETTINGS_MANUFACTURE_ISSUECORRECTIONTOBUFOR = "SETTINGS_MANUFACTURE_ISSUECORRECTIONTOBUFOR";

        /// <summary>
        /// Every name in this last group starts with Parameters, and so does its stored value; keep
        /// the name and the value the same when editing either.
        /// </summary>
        public const string ParametersBlockIncomeOfMoreThanPlannedForLotSize = "ParametersBlockIncomeOfMoreThanPlannedForLotSize";
        public const string ParametersCheckFinishedStartedJob = "ParametersCheckFinishedStartedJob";
        public const string ParametersCheckIncomDocExists = "ParametersCheckIncomDocExists";
        public const string ParametersCheckIssueExistBeforeOperationStart = "ParametersCheckIssueExistBeforeOperationStart";
        public const string ParametersCompareGoodQuantityWithPlannedQuantity = "ParametersCompareGoodQuantityWithPlannedQuantity";
        public const string ParametersCompareIncomeQuantityWithPlannedQuantity = "ParametersCompareIncomeQuantityWithPlannedQuantity";
        public const string ParametersCountryOfOrigin = "ParametersCountryOfOrigin";
        public const string ParametersDefaultInventoryDocTypeIncome = "ParametersDefaultInventoryDocTypeIncome";
        public const string ParametersDefaultInventoryDocTypeIncomeTrash = "ParametersDefaultInventoryDocTypeIncomeTrash";
        public const string ParametersDefaultInventoryDocTypeIssue = "ParametersDefaultInventoryDocTypeIssue";
        public const string ParametersGetDocTypeFromOrder = "ParametersGetDocTypeFromOrder";
    }
}
