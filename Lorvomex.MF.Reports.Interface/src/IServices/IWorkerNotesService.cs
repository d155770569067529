/*
 * Declares reading production notes and note operations, and adding a note to a finished job,
 * which returns a bool.
 */
namespace Lorvomex.MF.Reports.Interface.IServices
{
    using System.Collections.Generic;
    using Lorvomex.MF.Reports.Entities;

    public interface IWorkerNotesService
    {
        IEnumerable<ProductionNotes> GetNotes();
        IEnumerable<ProductionNotesOperation> GetAllNotesOperation();
        bool AddNoteToFinishedJob(ProductionNotes note, int finshedJobId);
    }
}
