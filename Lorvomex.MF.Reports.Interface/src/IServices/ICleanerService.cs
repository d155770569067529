namespace Lorvomex.MF.Reports.Interface.IServices
{
    public interface ICleanerService
    {
        /// <summary>
        /// Clears the selected operation and machine.
        /// </summary>
        void CleanSelectedOperation();
    }
}
