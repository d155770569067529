/*
 * Reads worker notes and note-to-operation links, and appends a note's text to a finished
 * production job's Comments. Each method opens and disposes its own ProductionDbContext inside the
 * Executor. Reads are materialized with ToList before that context is disposed, and the operation
 * links eager-load Notes and Operation through Include. The write path reports failure as false
 * instead of throwing.
 */
namespace Lorvomex.MF.Reports.Services
{
    using Lorvomex.MF.Reports.Common;
    using Lorvomex.MF.Reports.Data.DbContext;
    using Lorvomex.MF.Reports.Entities;
    using Lorvomex.MF.Reports.Interface.IServices;
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    using System.Linq;

    public class WorkerNotesService : IWorkerNotesService
    {
        public MethodExecutor<WorkerNotesServiceMethod> Executor { get; }
            = new MethodExecutor<WorkerNotesServiceMethod>();

        public IEnumerable<ProductionNotes> GetNotes()
         => Executor.ExecuteMethod(
                () =>
                {
                    // ToList runs the query inside the using block. A deferred query returned past
                    // disposal would fail when enumerated.
                    using var productionDbContext = new ProductionDbContext();
                    return productionDbContext.ProductionNotes
                        .ToList();
                },
                WorkerNotesServiceMethod.GetNotes);

        public IEnumerable<ProductionNotesOperation> GetAllNotesOperation()
            => Executor.ExecuteMethod(
                () =>
                {
                    using var productionDbContext = new ProductionDbContext();
                    // Both navigation properties are loaded here because the context is gone by
                    // the time callers read them.
                    return productionDbContext.ProductionNotesOperations
                        .Include(z => z.Notes)
                        .Include(z => z.Operation)
                        .ToList();
                },
                WorkerNotesServiceMethod.GetAllNotesOperation);

        /// <summary>
        /// Returns false for a null note or note text, an unknown job id, or any exception while
        /// saving. It returns true after SaveChanges succeeds.
        /// </summary>
        public bool AddNoteToFinishedJob(ProductionNotes note, int finshedJobId)
         => Executor.ExecuteMethod(
                () =>
                {
                    try
                    {
                        if (note == null || note.Note == null) return false;
                        using (var productionDbContext = new ProductionDbContext())
                        {
                            var finJobInDb = productionDbContext.ProductionOrderJobs.FirstOrDefault(x => x.Id == finshedJobId);
                            if (finJobInDb == null) return false;
                            // The note is appended directly after the existing text, followed by
                            // "\n\r\n", and null Comments concatenates as empty. For example,
                            // Comments "A" plus note "B" becomes "AB\n\r\n".
                            finJobInDb.Comments = finJobInDb.Comments + note.Note + "\n\r" + "\n";
                            // AddOrUpdate matches the entity by key. Here it is the entity just
                            // loaded from this context, so SaveChanges writes the changed
                            // Comments.
                            productionDbContext.ProductionOrderJobs.AddOrUpdate(finJobInDb);
                            productionDbContext.SaveChanges();
                            return true;
                        }
                    }
                    catch (Exception)
                    {
                        // Every exception type, including database and save failures, is reduced
                        // to false here.
                        return false;
                    }
                },
                WorkerNotesServiceMethod.AddNoteToFinishedJob,
                note,
                finshedJobId);
    }
}
