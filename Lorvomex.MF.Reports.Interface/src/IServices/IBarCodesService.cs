/*
 * Declares a single parameterless void method, SetFocus, and nothing more.
 */
namespace Lorvomex.MF.Reports.Interface.IServices
{
    public interface IBarCodesService
    {
        void SetFocus();
    }
}
