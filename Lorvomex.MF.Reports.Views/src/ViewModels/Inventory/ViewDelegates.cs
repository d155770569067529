namespace Lorvomex.MF.Reports.Views.ViewModels.Inventory
{
    // Hooks the stock screens call around loading and after a document: with the screen, or with
    // the created document's info.
    public delegate void IssueViewDelegate(object arg);

    public delegate void IncomeViewDelegate(object arg);

    public delegate void TrashViewDelegate(object arg);
}
