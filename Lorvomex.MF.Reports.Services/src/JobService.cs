/*
 * Reads and updates production jobs through a short-lived ProductionDbContext opened in each call,
 * and maps entity rows to the app's models with AutoMapper. Reads are untracked except in
 * CheckIsCompleted, the only method that loads a row with tracking and saves it. Where a job
 * status is set on a result, it comes from JobStatusCodes.ToJobStatus, which combines the stored
 * code with whether an open started job (DateEnd null) exists. Each public method runs its body
 * through Executor with its JobServiceMethod member and arguments, and several return an empty
 * result when that call yields null. The selected user in IUserRepository is shared state:
 * GetUserOperationListView appends to it, and GetFinishedJob and AddNote read it.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using AutoMapper;
using Lorvomex.MF.Reports.Common;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Data.DbContext;
using Lorvomex.MF.Reports.Entities;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Models;
using Lorvomex.MF.Reports.Models.Machine;
using Lorvomex.MF.Reports.Models.Operation;
using Lorvomex.MF.Reports.Models.Order;

namespace Lorvomex.MF.Reports.Services
{
    /// <summary>
    /// Reads the jobs of order operations: planned (MF.ProductionOrderPlannedJob), started
    /// (MF.ProductionOrderStartedJob, open while DateEnd is null) and reported
    /// (MF.ProductionOrderJob).
    /// </summary>
    public class JobService : IJobService
    {
        /// <summary>
        /// How long a completed job stays on the worker's own list.
        /// </summary>
        public static readonly TimeSpan CompletedJobsShownFor = TimeSpan.FromHours(24);

        private readonly IMapper _mapper;
        private readonly IUserRepository _userRepository;
        private readonly IWorkerNotesService _workerNotesService;
        private readonly ILanguageManager _languageManager;

        /// <summary>
        /// Every public method below hands its body, its JobServiceMethod member and its arguments
        /// to this executor rather than running the body directly.
        /// </summary>
        public MethodExecutor<JobServiceMethod> Executor { get; } = new MethodExecutor<JobServiceMethod>();

        public JobService(IMapper mapper, IUserRepository userRepository, IWorkerNotesService workerNotesService, ILanguageManager languageManager)
        {
            _mapper = mapper;
            _userRepository = userRepository;
            _workerNotesService = workerNotesService;
            _languageManager = languageManager;
        }

        /// <summary>
        /// Per machine: in progress when the user has a start open on it, started by another
        /// user when someone else has; otherwise from the planned jobs not completed:
        /// discontinued (the user's stopped job), starting (the user's), scheduled for another
        /// employee, or no state.
        /// </summary>
        public void GetJobStatesOnMachinesInOperation(int userId, int orderOperationId, IEnumerable<object> machines)
            => Executor.ExecuteMethod(
                () =>
                {
                    // Items that are not MergedMachines are skipped, and a null sequence counts as
                    // empty; with nothing to update, the method returns before opening a context.
                    var mergedMachines = machines?.OfType<MergedMachines>().ToList() ?? new List<MergedMachines>();
                    if (mergedMachines.Count == 0) return;

                    List<ProductionOrderPlannedJob> plannedJobs;
                    List<ProductionOrderStartedJob> startedJobs;
                    using (var context = new ProductionDbContext())
                    {
                        // Cancelled and completed planned jobs are left out, so a machine whose
                        // only plans are done falls through to a null state.
                        plannedJobs = OpenPlannedJobs(context).Where(x => x.OperationID == orderOperationId).ToList();
                        // PlannedJob is included because the loop reads each start's planned job
                        // after the context has been disposed; only starts without DateEnd count
                        // as open.
                        startedJobs = context.ProductionOrderStartedJobs.AsNoTracking()
                            .Include(x => x.PlannedJob)
                            .Where(x => x.DateEnd == null && x.PlannedJob.OperationID == orderOperationId)
                            .ToList();
                    }

                    foreach (var mergedMachine in mergedMachines)
                    {
                        var machineId = mergedMachine.Machine?.ID;
                        // A start without its own MachineID is attributed to its planned job's
                        // machine. For example, a start with MachineID null whose planned job has
                        // MachineID 7 counts for machine 7.
                        var started = startedJobs.Where(x => (x.MachineID ?? x.PlannedJob.MachineID) == machineId).ToList();
                        var planned = plannedJobs.Where(x => x.MachineID == machineId).ToList();

                        // The branches run in priority order. Open starts win over plans, and the
                        // user's own start wins over another worker's. Discontinued is tested
                        // before Starting because a stopped job of the user would also pass the
                        // Starting test. ToJobStatus is given false, so a plan stored as started
                        // with no open start also reads as stopped. Example: no open start and the
                        // user's plan stored as stopped gives Discontinued; stored as planned
                        // gives Starting; only another worker's plan gives
                        // ScheduledForAnotherEmployee.
                        if (machineId == null)
                            mergedMachine.OperationState = null;
                        else if (started.Any(x => x.PlannedJob.WorkerId == userId))
                            mergedMachine.OperationState = OperationState.InProgress;
                        else if (started.Any())
                            mergedMachine.OperationState = OperationState.StartedByOtherUser;
                        else if (planned.Any(x => x.WorkerId == userId && JobStatusCodes.ToJobStatus(x, false) == JobStatus.Stopped))
                            mergedMachine.OperationState = OperationState.Discontinued;
                        else if (planned.Any(x => x.WorkerId == userId))
                            mergedMachine.OperationState = OperationState.Starting;
                        else if (planned.Any())
                            mergedMachine.OperationState = OperationState.ScheduledForAnotherEmployee;
                        else
                            mergedMachine.OperationState = null;
                    }
                },
                JobServiceMethod.GetJobStatesOnMachinesInOperation,
                userId,
                orderOperationId);

        /// <summary>
        /// The predecessors come from MF.ProductionOrderRelations (PredecesorLineId of the rows
        /// whose OperationLineId is the operation).
        /// </summary>
        public Tuple<bool, List<int>> HasOperationPrecedesor(int orderOperationId)
            => Executor.ExecuteMethod(
                () =>
                {
                    using (var context = new ProductionDbContext())
                    {
                        var predecessors = context.ProductionOrderRelations.AsNoTracking()
                            .Where(x => x.OperationLineId == orderOperationId)
                            .Select(x => x.PredecesorLineId)
                            .Distinct()
                            .ToList();
                        // Item1 is only whether the list is non-empty, so no rows give (false,
                        // []); if the executor yields null, the caller also gets (false, empty
                        // list).
                        return Tuple.Create(predecessors.Count > 0, predecessors);
                    }
                },
                JobServiceMethod.HasOperationPrecedesor,
                orderOperationId) ?? Tuple.Create(false, new List<int>());

        /// <summary>
        /// Finished when a job of the operation was reported or marked completed.
        /// </summary>
        public bool IsOperationFinished(int orderOperationId)
            => Executor.ExecuteMethod(
                () =>
                {
                    using (var context = new ProductionDbContext())
                    {
                        // Either source is enough: a reported job flagged OperationCompleted, or a
                        // planned job whose nullable OperationCompleted is true. A null flag on a
                        // planned job does not count.
                        return context.ProductionOrderJobs.Any(x => x.OperationID == orderOperationId && x.OperationCompleted)
                               || context.ProductionOrderPlannedJobs.Any(x => x.OperationID == orderOperationId && x.OperationCompleted == true);
                    }
                },
                JobServiceMethod.IsOperationFinished,
                orderOperationId);

        /// <summary>
        /// The reported jobs of the order, the latest first.
        /// </summary>
        public ICollection<FinishedJob> CheckOrderHistory(Order order)
            => Executor.ExecuteMethod(
                () =>
                {
                    // A null order gives an empty list without opening a context.
                    if (order == null) return new List<FinishedJob>();
                    using (var context = new ProductionDbContext())
                    {
                        // A reported job belongs to the order when its own OrderID matches or when
                        // its operation's OrderId does, so rows that have only one of the two set
                        // are still found.
                        var jobs = FinishedJobs(context)
                            .Where(x => x.OrderID == order.ID || x.OrderOperation.OrderId == order.ID)
                            .OrderByDescending(x => x.DateEnd)
                            .ToList();
                        return _mapper.Map<List<FinishedJob>>(jobs);
                    }
                },
                JobServiceMethod.CheckOrderHistory,
                order);

        /// <summary>
        /// The user's planned jobs that are not cancelled, of orders not finished; they are also
        /// kept on the selected user when it is the same worker.
        /// </summary>
        public ICollection<OperationListView> GetUserOperationListView(int userId)
            => Executor.ExecuteMethod(
                () =>
                {
                    // The enum is cast once to the int code that the entity column holds, so the
                    // comparison can run inside the query.
                    var finished = (int)OrderStatus.Finished;
                    List<OperationListView> result;
                    using (var context = new ProductionDbContext())
                    {
                        // Rows with no JobStatus or no order status are kept explicitly; only
                        // cancelled jobs and finished orders are dropped. IsStarted is evaluated
                        // in the database for each row as a subquery on open starts of that
                        // planned job.
                        var rows = context.ProductionOrderPlannedJobs.AsNoTracking()
                            .Where(x => x.WorkerId == userId
                                        && (x.JobStatus == null || x.JobStatus != JobStatusCodes.Cancelled)
                                        && (x.OrderOperation.ProductionOrder.OrderStatus == null || x.OrderOperation.ProductionOrder.OrderStatus != finished))
                            .Select(x => new
                            {
                                Job = x,
                                x.OrderOperation.OrderId,
                                x.OrderOperation.ProductionOrder.DocNumber,
                                x.OrderOperation.ProductionOperation.OperationName,
                                IsStarted = context.ProductionOrderStartedJobs.Any(s => s.PlannedJobID == x.Id && s.DateEnd == null)
                            })
                            .ToList();

                        // The view is built after ToList because ToJobStatus is ordinary C# that
                        // the query cannot translate. IsStarted is passed to it, so a job with an
                        // open start reads Started whatever its stored code.
                        result = rows.Select(x => new OperationListView
                        {
                            PlannedJobId = x.Job.Id,
                            OrderOperationId = x.Job.OperationID,
                            OrderId = x.OrderId,
                            OrderDocNumber = x.DocNumber,
                            OperationName = x.OperationName,
                            MachineName = x.Job.MachineName,
                            MachineCenterName = x.Job.MachineCenterName,
                            QTYPlanned = x.Job.QTYPlanned,
                            QTYMaked = x.Job.QTYMaked,
                            QTYRotten = x.Job.QTYRotten,
                            OperationDate = x.Job.OperationDate,
                            DateStart = x.Job.DateStart,
                            DateEnd = x.Job.DateEnd,
                            JobStatus = JobStatusCodes.ToJobStatus(x.Job, x.IsStarted),
                            OperationCompleted = x.Job.OperationCompleted == true
                        }).ToList();
                    }

                    // The rows are appended to UserOperations only when the selected user is the
                    // requested worker; the list is returned either way.
                    var user = _userRepository.SelectedUser;
                    if (user != null && user.ID == userId)
                        user.UserOperations.AddRange(result);
                    return result;
                },
                JobServiceMethod.GetUserOperationListView,
                userId) ?? new List<OperationListView>();

        /// <summary>
        /// Keeps the jobs not completed and the ones completed within CompletedJobsShownFor, by
        /// planned date then order number.
        /// </summary>
        public ICollection<OperationListView> FiltrOperations(ICollection<OperationListView> operations)
            => Executor.ExecuteMethod(
                () =>
                {
                    // Uses local time. With 24 hours, at 10:00 a completed job whose DateEnd was
                    // 09:00 the previous day is dropped, while one that ended at 11:00 the
                    // previous day stays.
                    var shownSince = DateTime.Now - CompletedJobsShownFor;
                    return (operations ?? new List<OperationListView>())
                        .Where(x => x != null)
                        .Where(x => x.JobStatus != JobStatus.Completed || (x.DateEnd ?? x.DateStart ?? x.OperationDate) >= shownSince)
                        .OrderBy(x => x.OperationDate ?? DateTime.MaxValue)
                        .ThenBy(x => x.OrderDocNumber)
                        .ToList();
                },
                JobServiceMethod.FiltrOperations,
                operations) ?? new List<OperationListView>();

        /// <summary>
        /// "Status: ..." of the planned job, and a second line when another worker has the
        /// operation started.
        /// </summary>
        public string GetStateOperationInfo(int orderOperationId, int userId, int plannedJobId)
            => Executor.ExecuteMethod(
                () =>
                {
                    var language = _languageManager.CommonManager;
                    using (var context = new ProductionDbContext())
                    {
                        // A missing planned job gives an empty string instead of a status line.
                        var job = context.ProductionOrderPlannedJobs.AsNoTracking().FirstOrDefault(x => x.Id == plannedJobId);
                        if (job == null) return string.Empty;

                        // Open starts are read for the whole operation, not just this job. The
                        // job's own status needs only whether one of them is its own start, while
                        // the second line needs any start belonging to another worker.
                        var openStarts = context.ProductionOrderStartedJobs.AsNoTracking()
                            .Where(x => x.DateEnd == null && x.PlannedJob.OperationID == orderOperationId)
                            .Select(x => new { x.PlannedJobID, x.PlannedJob.WorkerId })
                            .ToList();

                        string statusText;
                        // Example: stored code 1 with no open start of this job gives Stopped,
                        // because ToJobStatus treats a started code without an open start as
                        // stopped.
                        switch (JobStatusCodes.ToJobStatus(job, openStarts.Any(x => x.PlannedJobID == plannedJobId)))
                        {
                            case JobStatus.Started: statusText = language.Started; break;
                            case JobStatus.Stopped: statusText = language.Stopped; break;
                            case JobStatus.Completed: statusText = language.Completed; break;
                            // Planned and any other value fall through to the planned text.
                            default: statusText = language.Planned; break;
                        }

                        var info = language.Status + ": " + statusText;
                        // Compares the WorkerId of each open start's planned job with userId, so
                        // the user's own starts never add the line.
                        if (openStarts.Any(x => x.WorkerId != userId))
                            info += "\n" + language.OperationStartedByOtherUserStatus;
                        return info;
                    }
                },
                JobServiceMethod.GetStateOperationInfo,
                orderOperationId,
                userId,
                plannedJobId);

        public PlannedJob GetUserOperationByPlannedJobId(int plannedJobId, int userId)
            => Executor.ExecuteMethod(
                () =>
                {
                    using (var context = new ProductionDbContext())
                    {
                        // The job must belong to userId and must not be cancelled; an id belonging
                        // to another worker returns null. The includes load the order type, the
                        // operation and the machine for the mapping.
                        var job = context.ProductionOrderPlannedJobs.AsNoTracking()
                            .Include(x => x.OrderOperation.ProductionOrder.ProductionOrderType)
                            .Include(x => x.OrderOperation.ProductionOperation)
                            .Include(x => x.OrderOperation.ProductionMachine)
                            .FirstOrDefault(x => x.Id == plannedJobId && x.WorkerId == userId
                                                 && (x.JobStatus == null || x.JobStatus != JobStatusCodes.Cancelled));
                        if (job == null) return null;

                        // When the job has several open starts, the one with the highest Id is
                        // taken.
                        var startedJob = context.ProductionOrderStartedJobs.AsNoTracking()
                            .Where(x => x.PlannedJobID == plannedJobId && x.DateEnd == null)
                            .OrderByDescending(x => x.Id)
                            .FirstOrDefault();

                        var plannedJob = _mapper.Map<PlannedJob>(job);
                        plannedJob.StartedJob = _mapper.Map<StartedJob>(startedJob);
                        // Status is set after mapping, so the value computed from whether an open
                        // start was found replaces whatever the mapper set.
                        plannedJob.JobStatus = JobStatusCodes.ToJobStatus(job, startedJob != null);
                        return plannedJob;
                    }
                },
                JobServiceMethod.GetUserOperationByPlannedJobId,
                plannedJobId,
                userId);

        /// <summary>
        /// Completes a planned job that has no open start; false otherwise.
        /// </summary>
        public bool CheckIsCompleted(int jobId)
            => Executor.ExecuteMethod(
                () =>
                {
                    using (var context = new ProductionDbContext())
                    {
                        // Loaded with tracking, unlike the other reads, so the changes below are
                        // written by SaveChanges.
                        var job = context.ProductionOrderPlannedJobs.FirstOrDefault(x => x.Id == jobId);
                        // A missing job, or an open start of it, leaves the row untouched and
                        // returns false.
                        if (job == null || context.ProductionOrderStartedJobs.Any(x => x.PlannedJobID == jobId && x.DateEnd == null))
                            return false;

                        job.OperationCompleted = true;
                        job.JobStatus = (int)JobStatus.Completed;
                        // An existing end date is kept; only a missing one is set to the local
                        // current time.
                        job.DateEnd = job.DateEnd ?? DateTime.Now;
                        context.SaveChanges();
                        return true;
                    }
                },
                JobServiceMethod.CheckIsCompleted,
                jobId);

        public Machine GetMachineById(int machineId)
            => Executor.ExecuteMethod(
                () =>
                {
                    using (var context = new ProductionDbContext())
                    {
                        return _mapper.Map<Machine>(context.ProductionMachines.AsNoTracking().FirstOrDefault(x => x.ID == machineId));
                    }
                },
                JobServiceMethod.GetMachineById,
                machineId);

        public StartedJob GetStartedJobWithWithFinshedJobAndPlanedJobById(int startedJobId)
            => Executor.ExecuteMethod(
                () =>
                {
                    using (var context = new ProductionDbContext())
                    {
                        // Delegates to GetStartedJob, so the context lives only as long as this
                        // using block.
                        return GetStartedJob(context, _mapper, startedJobId);
                    }
                },
                JobServiceMethod.GetStartedJobWithWithFinshedJobAndPlanedJobById,
                startedJobId);

        /// <summary>
        /// The finished job held on the selected worker's started job, with the note typed last.
        /// </summary>
        public FinishedJob GetFinishedJob()
            => Executor.ExecuteMethod(
                () => _userRepository.SelectedUser?.StartedJob?.FinishedJob,
                JobServiceMethod.GetFinishedJob);

        /// <summary>
        /// Stored like a note picked from the list; the finished job held on the worker keeps the
        /// text as LastNote.
        /// </summary>
        public bool AddNote(string note)
            => Executor.ExecuteMethod(
                () =>
                {
                    // Reads the selected worker's in-memory started job. No user, no started job,
                    // no FinishedJobId or a blank note each return false before anything is
                    // stored.
                    var startedJob = _userRepository.SelectedUser?.StartedJob;
                    if (string.IsNullOrWhiteSpace(note) || startedJob?.FinishedJobId == null)
                        return false;
                    // The note is written through IWorkerNotesService first; the in-memory
                    // finished job changes only when that call reports success.
                    if (!_workerNotesService.AddNoteToFinishedJob(new ProductionNotes { Note = note }, startedJob.FinishedJobId.Value))
                        return false;

                    if (startedJob.FinishedJob != null)
                    {
                        // Each call appends the note and a separator to Comments, while LastNote
                        // holds only the latest note. When FinishedJob is not loaded, the note is
                        // still stored and true is returned.
                        startedJob.FinishedJob.Comments += note + "\n\r" + "\n";
                        startedJob.FinishedJob.LastNote = note;
                    }

                    return true;
                },
                JobServiceMethod.AddNote,
                note);

        /// <summary>
        /// The started job with its planned job (and the planned job's operation) and finished
        /// job.
        /// </summary>
        internal static StartedJob GetStartedJob(ProductionDbContext context, IMapper mapper, int startedJobId)
        {
            // Each Include loads a navigation that the mapping to StartedJob reads: the planned
            // job's operation, the start's machine, and the finished job's operation and machine.
            // The caller owns the context and its lifetime.
            var startedJob = context.ProductionOrderStartedJobs.AsNoTracking()
                .Include(x => x.PlannedJob.OrderOperation.ProductionOperation)
                .Include(x => x.Machine)
                .Include(x => x.FinishedJob.OrderOperation.ProductionOperation)
                .Include(x => x.FinishedJob.Machine)
                .FirstOrDefault(x => x.Id == startedJobId);
            if (startedJob == null) return null;

            var result = mapper.Map<StartedJob>(startedJob);
            // The planned job counts as started while this start has no DateEnd; once the start is
            // closed, the stored code decides.
            result.PlannedJob.JobStatus = JobStatusCodes.ToJobStatus(startedJob.PlannedJob, startedJob.DateEnd == null);
            return result;
        }

        private static IQueryable<ProductionOrderPlannedJob> OpenPlannedJobs(ProductionDbContext context)
        {
            // Returns a query rather than a list, so callers add filters before it runs. A job is
            // open when its code is null or neither Cancelled nor Completed, and
            // OperationCompleted is not true.
            return context.ProductionOrderPlannedJobs.AsNoTracking()
                .Where(x => (x.JobStatus == null || (x.JobStatus != JobStatusCodes.Cancelled && x.JobStatus != (int)JobStatus.Completed))
                            && x.OperationCompleted != true);
        }

        private static IQueryable<ProductionOrderJob> FinishedJobs(ProductionDbContext context)
        {
            // Includes the operation and machine that the FinishedJob mapping reads.
            return context.ProductionOrderJobs.AsNoTracking()
                .Include(x => x.OrderOperation.ProductionOperation)
                .Include(x => x.Machine);
        }
    }
}
