namespace Lorvomex.MF.Reports.Common.Language.MainManager
{
    /// <summary>
    /// Gives the view models the screen texts: MainManager for the main menu and view titles,
    /// CommonManager for the captions, questions and messages shared by the views.
    /// </summary>
    public interface ILanguageManager
    {
        MainLanguage MainManager { get; }

        CommonLanguage CommonManager { get; }
    }
}
