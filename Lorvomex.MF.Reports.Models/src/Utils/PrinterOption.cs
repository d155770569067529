namespace Lorvomex.MF.Reports.Models.Utils
{
    /// <summary>
    /// A printer offered on the printer selection screen; the derived options carry what is printed.
    /// </summary>
    public class PrinterOption
    {
        public PrinterOption(string printer, bool isDefaultPrinter)
        {
            Printer = printer;
            IsDefaultPrinter = isDefaultPrinter;
        }

        public string Printer { get; }
        public bool IsDefaultPrinter { get; }
    }
}
