namespace Lorvomex.MF.Reports.Common.Language.MainManager
{
    /// <summary>
    /// Holds one instance of each set of Polish screen texts.
    /// </summary>
    public class LanguageManager : ILanguageManager
    {
        public MainLanguage MainManager { get; } = new MainLanguage();

        public CommonLanguage CommonManager { get; } = new CommonLanguage();
    }
}
