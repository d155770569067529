/*
 * Reads production panel and system settings from the database and turns their stored text into
 * typed values. Each instance method runs its body through the shared Executor, passing a
 * SettingsServiceMethod tag and any argument. The typed getters look up a row by name through
 * GetPMFSetting and parse its Value, falling back to a default when the row is missing or its text
 * does not parse. Each lookup opens and disposes its own ProductionDbContext, so no database state
 * is kept between calls. CanDocBuffor reads a flag only after a system setting, decrypted by
 * DecryptString, matches the Nip of the repository's selected database.
 */
namespace Lorvomex.MF.Reports.Services
{
    using Lorvomex.MF.Reports.Common;
    using Lorvomex.MF.Reports.Data.DbContext;
    using Lorvomex.MF.Reports.Entities;
    using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
    using Lorvomex.MF.Reports.Interface.IServices;
    using Lorvomex.MF.Reports.Models;
    using System;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;

    public class SettingsService : ISettingsService
    {
        /// <summary>
        /// Used only by CanDocBuffor, to read SelectedDatabase.Nip for the comparison with the
        /// decrypted setting.
        /// </summary>
        private readonly IDatabaseRepository _databaseRepository;

        /// <summary>
        /// Every instance method below hands its body to this executor, together with the
        /// SettingsServiceMethod member naming it and, where there is one, its argument.
        /// </summary>
        public MethodExecutor<SettingsServiceMethod> Executor { get; }
            = new MethodExecutor<SettingsServiceMethod>();

        /// <summary>
        /// CanDocBuffor reads the repository with null-conditional access, so a null repository
        /// makes the Nip side of its comparison null.
        /// </summary>
        public SettingsService(IDatabaseRepository databaseRepository)
        {
            _databaseRepository = databaseRepository;
        }

        public Resolution GetSettingResolution()
            => Executor.ExecuteMethod(
                () =>
                {
                    // A missing row gives a null Value, and Enum.TryParse fails on null, so the
                    // result is default, the member with numeric value 0. Enum.TryParse also
                    // accepts numeric text, so "2" yields the value 2 even if no member is defined
                    // for it.
                    var ret = GetPMFSetting(Defs.Resolution)?.Value;
                    return Enum.TryParse(ret, out Resolution enumResolution)
                        ? enumResolution
                        : default;
                },
                SettingsServiceMethod.GetSettingResolution);

        public PresentationBomItem GetSettingPresentationBomItem()
            => Executor.ExecuteMethod(
                () =>
                {
                    // Same rule as the resolution getter: a missing row or text naming no member
                    // falls back to default.
                    var ret = GetPMFSetting(Defs.PresentationBomItem)?.Value;
                    return Enum.TryParse(ret, out PresentationBomItem enumPresentationBomItem)
                        ? enumPresentationBomItem
                        : default;
                },
                SettingsServiceMethod.GetSettingPresentationBomItem);

        public UserOperationsViewType GetSettingUserOperationsViewType()
            => Executor.ExecuteMethod(
                () =>
                {
                    // An unparsable or missing value yields default rather than an exception.
                    var ret = GetPMFSetting(Defs.UserOperationsViewType)?.Value;
                    return Enum.TryParse(ret, out UserOperationsViewType enumUserOperationsViewType)
                        ? enumUserOperationsViewType
                        : default;
                },
                SettingsServiceMethod.GetSettingUserOperationsViewType);

        public bool GetSettingAskForProductLabelPrint()
            => Executor.ExecuteMethod(
                () =>
                {
                    var ret = GetPMFSetting(Defs.AskForProductLabelPrint)?.Value;
                    // bool.TryParse accepts only "true" or "false", case-insensitively and with
                    // surrounding whitespace. So "True" gives true, while "1", "yes" or a missing
                    // row all give false.
                    return bool.TryParse(ret, out bool settingValue)
                        ? settingValue
                        : false;
                },
                SettingsServiceMethod.GetSettingAskForProductLabelPrint);

        public bool GetSettingCanSelectUnassignedMachines()
            => Executor.ExecuteMethod(
                () =>
                {
                    var ret = GetPMFSetting(Defs.CanSelectUnassignedMachines)?.Value;
                    // Same parsing rule. Any stored value other than a true/false word leaves the
                    // setting off.
                    return bool.TryParse(ret, out bool settingValue)
                        ? settingValue
                        : false;
                },
                SettingsServiceMethod.GetSettingCanSelectUnassignedMachines);

        public bool GetSettingCanStartNewOperationWhenPrecedesorIsNotFinished()
            => Executor.ExecuteMethod(
                () =>
                {
                    var ret = GetPMFSetting(Defs.CanStartNewOperationWhenPrecedesorIsNotFinished)?.Value;
                    return bool.TryParse(ret, out bool settingValue)
                        ? settingValue
                        : false;
                },
                SettingsServiceMethod.GetSettingCanStartNewOperationWhenPrecedesorIsNotFinished);

        public bool GetSettingPrinterSelectionEnabled()
            => Executor.ExecuteMethod(
                () =>
                {
                    // Text such as "1" reads as disabled, because bool.TryParse rejects it.
                    var ret = GetPMFSetting(Defs.PrinterSelectionEnabled)?.Value;
                    return bool.TryParse(ret, out bool settingValue)
                        ? settingValue
                        : false;
                },
                SettingsServiceMethod.GetSettingPrinterSelectionEnabled);

        public bool GetSettingShowTaskBar()
            => Executor.ExecuteMethod(
                () =>
                {
                    var ret = GetPMFSetting(Defs.ShowTaskBar)?.Value;
                    return bool.TryParse(ret, out bool settingValue)
                        ? settingValue
                        : false;
                },
                SettingsServiceMethod.GetSettingShowTaskBar);

        public bool GetSettingShowWorkerCodeOnDocuments()
            => Executor.ExecuteMethod(
                () =>
                {
                    var ret = GetPMFSetting(Defs.ShowWorkerCodeOnDocuments)?.Value;
                    return bool.TryParse(ret, out bool settingValue)
                        ? settingValue
                        : false;
                },
                SettingsServiceMethod.GetSettingShowWorkerCodeOnDocuments);

        public bool GetSettingWorkWithExternalKeyboard()
            => Executor.ExecuteMethod(
                () =>
                {
                    var ret = GetPMFSetting(Defs.WorkWithExternalKeyboard)?.Value;
                    return bool.TryParse(ret, out bool settingValue)
                        ? settingValue
                        : false;
                },
                SettingsServiceMethod.GetSettingWorkWithExternalKeyboard);

        public bool GetSettingWorkWithMouse()
            => Executor.ExecuteMethod(
                () =>
                {
                    var ret = GetPMFSetting(Defs.WorkWithMouse)?.Value;
                    return bool.TryParse(ret, out bool settingValue)
                        ? settingValue
                        : false;
                },
                SettingsServiceMethod.GetSettingWorkWithMouse);

        public int GetSettingLengthOfRFID()
            => Executor.ExecuteMethod(
                () =>
                {
                    // -1 marks a missing or non-numeric value and keeps it apart from a stored 0.
                    // For example, "12" gives 12, while "abc" or a missing row gives -1.
                    var ret = GetPMFSetting(Defs.RFID_Length)?.Value;
                    return int.TryParse(ret, out int settingValue)
                        ? settingValue
                        : -1;
                },
                SettingsServiceMethod.GetSettingLengthOfRFID);

        public string GetSettingPrefixOfRFID()
            => Executor.ExecuteMethod(
                () =>
                {
                    var ret = GetPMFSetting(Defs.RFID_Prefix)?.Value;
                    // Null, from a missing row, and empty text both come back as string.Empty, so
                    // this lambda does not return null.
                    return !string.IsNullOrEmpty(ret)
                        ? ret
                        : string.Empty;
                },
                SettingsServiceMethod.GetSettingPrefixOfRFID);

        public bool GetSettingAllowMultiSession()
            => Executor.ExecuteMethod(
                () =>
                {
                    var ret = GetPMFSetting(Defs.AllowMultiSession)?.Value;
                    // A missing row means multi-session is treated as off.
                    return bool.TryParse(ret, out bool settingValue)
                        ? settingValue
                        : false;
                },
                SettingsServiceMethod.GetSettingAllowMultiSession);

        public bool GetSettingRequireGoodOrBadQuantity()
            => Executor.ExecuteMethod(
                () =>
                {
                    var ret = GetPMFSetting(Defs.RequireGoodOrBadQuantity)?.Value;
                    return bool.TryParse(ret, out bool settingValue)
                        ? settingValue
                        : false;
                },
                SettingsServiceMethod.GetSettingRequireGoodOrBadQuantity);

        public bool GetSettingHideGoodAndBadQuantityFields()
            => Executor.ExecuteMethod(
                () =>
                {
                    var ret = GetPMFSetting(Defs.HideGoodAndBadQuantityFields)?.Value;
                    return bool.TryParse(ret, out bool settingValue)
                        ? settingValue
                        : false;
                },
                SettingsServiceMethod.GetSettingHideGoodAndBadQuantityFields);

        public bool GetSettingAutomaticLogoutAfterOperationStart()
            => Executor.ExecuteMethod(
                () =>
                {
                    var ret = GetPMFSetting(Defs.AutomaticLogoutAfterOperationStart)?.Value;
                    // Same fallback: anything but a parsable boolean gives false.
                    return bool.TryParse(ret, out bool settingValue)
                        ? settingValue
                        : false;
                },
                SettingsServiceMethod.GetSettingAutomaticLogoutAfterOperationStart);

        public bool GetSettingRequireNotes()
            => Executor.ExecuteMethod(
                () =>
                {
                    var ret = GetPMFSetting(Defs.RequireNotes)?.Value;
                    return bool.TryParse(ret, out bool settingValue)
                        ? settingValue
                        : false;
                },
                SettingsServiceMethod.GetSettingRequireNotes);

        /// <summary>
        /// Returns null when no row has this Name. With duplicate names, the first row the query
        /// returns wins. The entity is returned after its context is disposed at the end of the
        /// lambda.
        /// </summary>
        public ProductionPanelSettings GetPMFSetting(string definition)
            => Executor.ExecuteMethod(
                () =>
                {
                    using var context = new ProductionDbContext();
                    return context.ProductionPanelSettings
                        .FirstOrDefault(x => x.Name == definition);
                },
                SettingsServiceMethod.GetPMFSetting,
                definition);

        /// <summary>
        /// Same lookup shape as GetPMFSetting, but against ProductionSysSettings and matched on Key
        /// instead of Name.
        /// </summary>
        public ProductionSysSettings GetProductionSetting(string definition)
            => Executor.ExecuteMethod(
                () =>
                {
                    using var context = new ProductionDbContext();
                    return context.ProductionSysSettings
                        .FirstOrDefault(x => x.Key == definition);
                },
                SettingsServiceMethod.GetProductionSetting,
                definition);

        /// <summary>
        /// Returns true only when three conditions hold: the doc-to-buffer system setting exists,
        /// its decrypted value equals the selected database's Nip, and the row keyed by definition
        /// has Value exactly "1".
        /// </summary>
        public bool CanDocBuffor(string definition)
         => Executor.ExecuteMethod(
                () =>
                {
                    using (var context = new ProductionDbContext())
                    {
                        var spDoc = context.ProductionSysSettings.FirstOrDefault(x =>
                            x.Key == Defs.SETTINGS_MANUFACTURE_DOCTOBUFOR);
                        // With no doc-to-buffer row, nothing else is read and the answer is false.
                        if (spDoc == null) return false;
                        // DecryptString returns an empty string on any failure. The comparison
                        // uses ordinary string equality against the Nip, which may be null through
                        // the null-conditional chain.
                        if (DecryptString(spDoc.Value, "PASSWORD_PLACEHOLDER") == _databaseRepository?.SelectedDatabase?.Nip)
                        {
                            var setts = context.ProductionSysSettings.FirstOrDefault(x => x.Key == definition);
                            if (setts == null) return false;
                            // The match is exact. "1" gives true, while "true", " 1" or "01" give
                            // false.
                            return setts?.Value == "1";
                        }

                        return false;
                    }
                },
                SettingsServiceMethod.CanDocBuffor,
                definition);

        /// <summary>
        /// Decodes Base64 input and decrypts it with Rijndael, using a key and IV derived from
        /// Password. The plaintext bytes are read back as UTF-16 text. Any exception turns into an
        /// empty result instead of propagating.
        /// </summary>
        public static string DecryptString(string InputText, string Password = "digital")
        {
            string DecryptString = "";
            try
            {
                RijndaelManaged RijndaelCipher = new RijndaelManaged();
                byte[] EncryptedData = Convert.FromBase64String(InputText);
                // The salt is the ASCII digits of the password's length. A 12-character password,
                // for example, gives the salt bytes of "12".
                byte[] Salt = Encoding.ASCII.GetBytes(Password.Length.ToString());
                PasswordDeriveBytes SecurityKey = new PasswordDeriveBytes(Password, Salt);
                // GetBytes continues one derivation stream, so the 32 key bytes must be taken
                // before the 16 IV bytes. Swapping the order yields different values and
                // decryption fails.
                ICryptoTransform Decryptor = RijndaelCipher.CreateDecryptor(SecurityKey.GetBytes(32), SecurityKey.GetBytes(16));
                MemoryStream memoryStream = new MemoryStream(EncryptedData);
                CryptoStream cryptoStream = new CryptoStream(memoryStream, Decryptor, CryptoStreamMode.Read);
                // The plaintext after padding removal is no longer than the ciphertext, so a
                // buffer of EncryptedData.Length is large enough.
                byte[] PlainText = new byte[EncryptedData.Length];
                int DecryptedCount = cryptoStream.Read(PlainText, 0, PlainText.Length);
                memoryStream.Close();
                cryptoStream.Close();
                // Encoding.Unicode is UTF-16 little-endian, two bytes per character.
                // DecryptedCount limits decoding to the bytes actually read.
                DecryptString = Encoding.Unicode.GetString(PlainText, 0, DecryptedCount);
            }
            catch
            {
                // Malformed Base64, a wrong key or bad padding all end here and yield an empty
                // string.
                DecryptString = "";
            }

            return DecryptString;
        }
    }
}
