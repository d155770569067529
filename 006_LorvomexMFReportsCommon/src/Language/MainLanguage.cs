namespace Lorvomex.MF.Reports.Common.Language
{
    /// <summary>
    /// Polish texts of the main menu tiles and view titles.
    /// </summary>
    public class MainLanguage
    {
        public string AddNote => "Dodaj notatkę";
        public string AddProduct => "Dodaj produkt";
        public string BomTable => "Lista materiałowa";
        public string ChangeWarehouse => "Zmień magazyn";
        public string ChildOrder => "Zlecenie podrzędne";
        public string ChooseLabel => "Wybierz etykietę";
        public string ColumnCount => "Liczba kolumn";
        public string Comments => "Uwagi";
        public string ConversionFactor => "Przelicznik";
        public string CreateDocument => "Wystaw dokument";
        public string CurrentQuantity => "Ilość po dotychczasowych korektach";
        public string Database => "Baza danych";
        public string Deliveries => "Dostawy";
        public string Delivery => "Dostawa";
        public string DeliveryDate => "Data dostawy";
        public string DestinationWarehouse => "Magazyn docelowy";
        public string Document => "Dokument";
        public string Documentation => "Dokumentacja";
        public string DocumentPreview => "Podgląd dokumentu";
        public string Documents => "Dokumenty";
        public string DocumentsToBuffer => "Dokumenty są zapisywane do bufora";
        public string EndDate => "Zakończenie";
        public string FillQuantities => "Uzupełnij ilości";
        public string FinishOrder => "Zakończ zlecenie";
        public string GoToSelectedItem => "Pokaż zaznaczoną pozycję";
        public string Home => "Start";
        public string InventoryIncome => "Przyjęcie wyrobu gotowego";
        public string InventoryIncomeCorrection => "Korekta przyjęcia";
        public string InventoryIssue => "Wydanie materiałów";
        public string InventoryIssueCorrection => "Zwrot materiałów";
        public string InventoryOperations => "Operacje magazynowe";
        public string InventoryTrash => "Przyjęcie odpadu";
        public string Keyboard => "Klawiatura";
        public string LastOrder => "Ostatnie zlecenie";
        public string LogIn => "Zaloguj";
        public string Logout => "Wyloguj";
        public string Lp => "Lp.";
        public string Materials => "Materiały";
        public string NewOperation => "Nowa operacja";
        public string NoMaterialsToReturn => "Brak materiałów do zwrotu";
        public string NoOperations => "Brak operacji";
        public string Note => "Notatka";
        public string OperationHistory => "Historia operacji";
        public string OperationState => "Stan operacji";
        public string OrderList => "Lista zleceń";
        public string OrderWaste => "Odpady zlecenia";
        public string OwnNote => "Własna notatka";
        public string OwnOperations => "Moje operacje";
        public string Password => "Hasło";
        public string PlannedQuantity => "Ilość planowana";
        public string Price => "Cena";
        public string Print => "Drukuj";
        public string PrintLabels => "Drukuj etykiety";
        public string QuantityAfterCorrection => "Ilość po korekcie";
        public string QuantityIssued => "Ilość wydana";
        public string QuantityToIssue => "Ilość do wydania";
        public string QuantityToReturn => "Ilość do zwrotu";
        public string Refresh => "Odśwież";
        public string Remove => "Usuń";
        public string Return => "Powrót";
        public string ScanDelivery => "Zeskanuj kod dostawy";
        public string ScannerMode => "Tryb skanera";
        public string ScannerStepDelivery => "1. Dostawa";
        public string ScannerStepQuantity => "2. Ilość";
        public string ScrapQuantity => "Ilość braków";
        public string Search => "Szukaj";
        public string SelectAll => "Zaznacz wszystko";
        public string SelectWarehouse => "Wybierz magazyn";
        public string SelectWaste => "Wybierz odpad";
        public string SerialNumberToPrintSelection => "Wybór numerów seryjnych do wydruku";
        public string Sets => "Komplety";
        public string SortedAscending => "Nazwa: A–Z";
        public string SortedDescending => "Nazwa: Z–A";
        public string StartDate => "Rozpoczęcie";
        public string Stock => "Stan";
        public string Stop => "Wstrzymaj";
        public string UnitQuantity => "Ilość na komplet";
        public string UoM => "J.m.";
        public string ViewSettings => "Ustawienia widoku";
        public string Warehouse => "Magazyn";
        public string Warehouses => "Magazyny";
        public string WarehousesWithIssues => "Magazyny z wydaniem";
        public string WorkCard => "Karta pracy";
        public string Worker => "Pracownik";
        public string WorkHours => "Czas pracy [h]";
    }
}
