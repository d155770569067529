/*
 * Supplies fixed Polish screen texts as read-only instance properties. Each property is an
 * expression body that returns a string literal, so reading one has no side effects and needs no
 * setup. LanguageManager holds one instance as CommonManager, which ILanguageManager exposes to
 * the view models. The properties are kept in alphabetical order of name, ignoring letter case.
 * The punctuation of each text shows its use: full stops end messages, question marks end
 * questions, and bare words serve as captions and labels.
 */
namespace Lorvomex.MF.Reports.Common.Language
{
    /// <summary>
    /// Polish texts shared by the views: button captions, field labels, statuses, questions and
    /// messages.
    /// </summary>
    public class CommonLanguage
    {
        /// <summary>
        /// Button captions such as this one carry no closing punctuation, unlike the messages.
        /// </summary>
        public string Accept => "Zatwierdź";
        public string Add => "Dodaj";
        /// <summary>
        /// Messages are full sentences ending in a full stop; the property name gives the sense in
        /// English, but only the returned text reaches the screen.
        /// </summary>
        public string AJobThatHasNotBeenStartedCannotBeCompleted => "Nie można zakończyć zlecenia, które nie zostało rozpoczęte.";
        public string Cancel => "Anuluj";
        public string ChooseYourDocuments => "Wybierz dokumenty";
        public string Code => "Kod";
        /// <summary>
        /// The status words here and in Planned, Started, Stopped, HasNotBeenCompleted and
        /// ScheduledForAnotherEmployee take the Polish feminine form, which agrees with the noun in
        /// Operation rather than the one in Order.
        /// </summary>
        public string Completed => "Zakończona";
        public string Continue => "Kontynuuj";
        public string DatabaseNotSelected => "Nie wybrano bazy danych.";
        public string DefaultLabelTemplateNotFoundInProductionManagement => "Nie znaleziono domyślnego szablonu etykiety w Zarządzaniu produkcją.";
        public string DocumentHasBeenCreated => "Dokument został utworzony.";
        /// <summary>
        /// The three DoYouWant texts and WantToCreateDocument are questions and end with a question
        /// mark.
        /// </summary>
        public string DoYouWantToContinue => "Czy chcesz kontynuować?";
        public string DoYouWantToFinishTheOrder => "Czy chcesz zakończyć zlecenie?";
        public string DoYouWantToPrintLabelsForTheReceivedFinishedProduct => "Czy chcesz wydrukować etykiety dla przyjętego wyrobu gotowego?";
        public string DueDate => "Termin realizacji";
        public string EnterTheQuantity => "Wprowadź ilość.";
        public string EnterTheTextOfTheNote => "Wprowadź treść notatki";
        public string Error => "Wystąpił błąd.";
        public string Finish => "Zakończ";
        public string GiveNumberOfSet => "Podaj liczbę kompletów";
        public string HasNotBeenCompleted => "Nie została zakończona";
        public string IncorrectPassword => "Nieprawidłowe hasło.";
        public string Lack => "Brak";
        public string Machine => "Maszyna";
        public string MachineCenter => "Gniazdo produkcyjne";
        public string Name => "Nazwa";
        public string NoAuthorizationToReportAnOperation => "Brak uprawnień do meldowania operacji.";
        public string NoDepartmentPermissionToOrder => "Brak uprawnień do zleceń tego działu.";
        public string NoLicence => "Brak licencji dla wybranej bazy danych.";
        public string NoOrderHistory => "Brak historii zlecenia.";
        public string NoOrderSelected => "Nie wybrano zlecenia.";
        public string NoPermission => "Brak uprawnień.";
        public string NoProductsAreIndicated => "Nie wskazano żadnych produktów.";
        public string NoResourcesHaveBeenTaken => "Nie pobrano materiałów na zlecenie.";
        public string NoWasteFound => "Nie znaleziono odpadów.";
        public string NoWasteWasSelectedForAcceptance => "Nie wybrano odpadu do przyjęcia.";
        public string Operation => "Operacja";
        public string OperationDate => "Data operacji";
        /// <summary>
        /// Unlike the other status texts, this one already includes the Status label and a colon,
        /// so it can stand on its own.
        /// </summary>
        public string OperationStartedByOtherUserStatus => "Status: Rozpoczęta przez innego użytkownika";
        public string Order => "Zlecenie";
        public string OrderInAutomaticMode => "Zlecenie jest w trybie automatycznego pobierania materiałów.";
        public string OrderNotFound => "Nie znaleziono zlecenia o podanym numerze.";
        public string OrderStateIncorrect => "Nieprawidłowy stan zlecenia.";
        public string Planned => "Zaplanowana";
        public string PlannedQuantityToProduce => "Ilość planowana do produkcji";
        public string PreOperation => "Operacja poprzedzająca";
        public string ProblemWithAddingNotes => "Wystąpił problem z dodaniem notatki.";
        public string ProblemWithGettingThePlannedQuantity => "Wystąpił problem z pobraniem ilości planowanej.";
        public string ProducedQuantity => "Ilość wyprodukowana";
        public string Quantity => "Ilość";
        public string QuantityAccepted => "Ilość przyjęta";
        public string QuantityToGet => "Ilość do pobrania";
        /// <summary>
        /// Ends with a colon instead of a full stop, so it reads as a lead-in to whatever is shown
        /// after it.
        /// </summary>
        public string RemainedQuantity => "Pozostała ilość:";
        public string ScheduledForAnotherEmployee => "Zaplanowana dla innego pracownika";
        public string SelectADelivery => "Wybierz dostawę";
        public string SelectDocument => "Wybierz dokument";
        public string SelectMachineCenter => "Wybierz gniazdo produkcyjne";
        public string SetOperation => "Wybierz operację";
        public string Start => "Rozpocznij";
        public string Started => "Rozpoczęta";
        public string Status => "Status";
        public string Stopped => "Wstrzymana";
        public string Subtract => "Odejmij";
        public string TheAcceptableQuantityMustBeGreaterThanZero => "Ilość do przyjęcia musi być większa od zera.";
        public string TheAcceptedQuantityCannotBeGreaterThanThePlannedQuantity => "Ilość przyjęta nie może być większa od ilości planowanej.";
        public string TheAmountOfGoodOrTheAmountOfBadMustBeReplenished => "Należy uzupełnić ilość dobrą lub ilość złą.";
        /// <summary>
        /// Ends with an ellipsis, marking a step still in progress rather than a finished result.
        /// </summary>
        public string TheDocumentIsBeingIssued => "Trwa wystawianie dokumentu...";
        public string TheDocumentToBeCorrectedHasNotBeenSelected => "Nie wybrano dokumentu do korekty.";
        public string TheMaximumNumberOfSetsToBeIssued => "Maksymalna liczba kompletów do wydania";
        public string TheOperationHasAlreadyBeenReported => "Operacja została już zgłoszona.";
        public string TheOrderHasBeenCompleted => "Zlecenie zostało zakończone.";
        public string TheOrderHasNoDefinedWaste => "Zlecenie nie ma zdefiniowanych odpadów.";
        public string TheOrderHasNoIncomeDocument => "Zlecenie nie ma dokumentu przyjęcia wyrobu gotowego.";
        public string TheProductCannotBeAddedToTheBillOfMaterials => "Nie można dodać tego produktu do listy materiałowej zlecenia.";
        public string TheQuantityAfterCorrectionMustBeLessThanTheCorrectedQuantity => "Ilość po korekcie musi być mniejsza od ilości korygowanej.";
        /// <summary>
        /// This message also ends with a colon rather than a full stop, so it reads as a lead-in,
        /// like RemainedQuantity.
        /// </summary>
        public string TheQuantityToReturnIsGreaterThanTheQuantityIssued => "Ilość do zwrotu jest większa od ilości wydanej:";
        public string ThereAreNoStocksToDeliverTheIndicatedNumberOfSets => "Brak zapasów na wydanie wskazanej liczby kompletów.";
        public string ThereAreStartedOperationsOnTheOrder => "Na zleceniu są rozpoczęte operacje, które nie zostały zgłoszone.";
        public string ThereIsNoViewWithThatName => "Nie ma widoku o takiej nazwie.";
        public string ThereWasAProblemGettingTheDetailsOfTheSelectedWaste => "Wystąpił problem z pobraniem szczegółów wybranego odpadu.";
        public string ThereWasAProblemInPickingUpTheWaste => "Wystąpił problem z pobraniem odpadów.";
        public string ThereWasProblemTryingToChangeTheStatusOfTheOrder => "Wystąpił problem podczas zmiany statusu zlecenia.";
        public string TheStockDocumentTypeWasNotFound => "Nie znaleziono typu dokumentu magazynowego.";
        public string TheViewWillBeRefreshed => "Widok zostanie odświeżony.";
        /// <summary>
        /// Has no closing punctuation and stops mid-sentence, so text placed after it completes the
        /// sentence.
        /// </summary>
        public string ToPerformTheSelectedOperationYouMustFirstPerformIt => "Aby wykonać wybraną operację, należy najpierw wykonać operację";
        public string WantToCreateDocument => "Czy chcesz utworzyć dokument?";
        /// <summary>
        /// Uses Polish typographic quotation marks, opening low and closing high; keep them when
        /// editing the text.
        /// </summary>
        public string WarningTheOperationStatusHasBeenChangedToCanceled => "Uwaga! Status operacji został zmieniony na „Anulowana”.";
        public string WorkerCannotReport => "Pracownik nie ma prawa do raportowania.";
    }
}
