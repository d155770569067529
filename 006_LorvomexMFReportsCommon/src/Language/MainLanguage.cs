namespace Lorvomex.MF.Reports.Common.Language
{
    /// <summary>
    /// Polish texts of the main menu tiles and view titles.
    /// </summary>
    public class MainLanguage
    {
        public string AddNote => "Dodaj notatkę";
        public string Comments => "Uwagi";
        public string Database => "Baza danych";
        public string Documentation => "Dokumentacja";
        public string EndDate => "Zakończenie";
        public string Home => "Start";
        public string InventoryOperations => "Operacje magazynowe";
        public string Keyboard => "Klawiatura";
        public string LastOrder => "Ostatnie zlecenie";
        public string LogIn => "Zaloguj";
        public string Logout => "Wyloguj";
        public string NewOperation => "Nowa operacja";
        public string NoOperations => "Brak operacji";
        public string Note => "Notatka";
        public string OperationHistory => "Historia operacji";
        public string OperationState => "Stan operacji";
        public string OrderList => "Lista zleceń";
        public string OwnNote => "Własna notatka";
        public string OwnOperations => "Moje operacje";
        public string Password => "Hasło";
        public string Print => "Drukuj";
        public string Return => "Powrót";
        public string ScrapQuantity => "Ilość braków";
        public string SerialNumberToPrintSelection => "Wybór numerów seryjnych do wydruku";
        public string StartDate => "Rozpoczęcie";
        public string Stop => "Wstrzymaj";
        public string WorkCard => "Karta pracy";
        public string Worker => "Pracownik";
        public string WorkHours => "Czas pracy [h]";
    }
}
