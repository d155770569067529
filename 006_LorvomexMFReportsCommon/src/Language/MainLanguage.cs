namespace Lorvomex.MF.Reports.Common.Language
{
    /// <summary>
    /// Polish texts of the main menu tiles and view titles.
    /// </summary>
    public class MainLanguage
    {
        public string Database => "Baza danych";
        public string Documentation => "Dokumentacja";
        public string Home => "Start";
        public string InventoryOperations => "Operacje magazynowe";
        public string Keyboard => "Klawiatura";
        public string LogIn => "Zaloguj";
        public string Logout => "Wyloguj";
        public string OwnOperations => "Moje operacje";
        public string Password => "Hasło";
        public string Print => "Drukuj";
        public string Return => "Powrót";
        public string SerialNumberToPrintSelection => "Wybór numerów seryjnych do wydruku";
        public string WorkCard => "Karta pracy";
        public string Worker => "Pracownik";
    }
}
