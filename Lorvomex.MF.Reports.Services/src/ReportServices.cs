/*
 * Records production on an operation in three calls: GetMakedQuantity totals the good quantity
 * already reported, TryStartOperation opens a start for the selected worker, operation and
 * machine, and StopOperation closes the selected worker's current start with a report. Each call
 * reads the shared selections from the user, order and machine-center repositories at the time it
 * runs. Each call also opens its own ProductionDbContext and disposes it before returning.
 * StopOperation works on the StartedJob held by the selected user and replaces it with the
 * reloaded record after saving, which is what stops a second report of the same start.
 */
using System;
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
using Lorvomex.MF.Reports.Models.Operation;

namespace Lorvomex.MF.Reports.Services
{
    /// <summary>
    /// Starts the selected operation and reports it: a start is a row of
    /// MF.ProductionOrderStartedJob on the worker's planned job, a report a row of
    /// MF.ProductionOrderJob with the good and scrap quantities.
    /// </summary>
    public class ReportServices : IReportServices
    {
        private readonly IMapper _mapper;
        /// <summary>
        /// The worker, the operation and the merged machine come from these repositories, so a
        /// start or report always applies to whatever is selected at that moment.
        /// </summary>
        private readonly IUserRepository _userRepository;
        private readonly IOrderRepository _orderRepository;
        private readonly IMachineCenterRepository _machineCenterRepository;
        private readonly ILanguageManager _languageManager;

        /// <summary>
        /// Every public method runs its body through this executor, tagged with its
        /// ReportServicesMethod value and its arguments; StopOperation turns a null result from it
        /// into a failure with the common error text.
        /// </summary>
        public MethodExecutor<ReportServicesMethod> Executor { get; } = new MethodExecutor<ReportServicesMethod>();

        public ReportServices(IMapper mapper, IUserRepository userRepository, IOrderRepository orderRepository,
            IMachineCenterRepository machineCenterRepository, ILanguageManager languageManager)
        {
            _mapper = mapper;
            _userRepository = userRepository;
            _orderRepository = orderRepository;
            _machineCenterRepository = machineCenterRepository;
            _languageManager = languageManager;
        }

        /// <summary>
        /// Sums QTYMaked over all reports of the operation, and orderId is only passed to the
        /// executor, not used as a filter. Rows with a null QTYMaked add nothing, and with no rows
        /// the sum comes back null, which the ?? turns into 0; reports of 5, null and 2.5 give 7.5.
        /// </summary>
        public decimal GetMakedQuantity(int orderId, int orderOperationId)
            => Executor.ExecuteMethod(
                () =>
                {
                    using (var context = new ProductionDbContext())
                    {
                        return context.ProductionOrderJobs
                            .Where(x => x.OperationID == orderOperationId)
                            .Sum(x => x.QTYMaked) ?? 0;
                    }
                },
                ReportServicesMethod.GetMakedQuantity,
                orderId,
                orderOperationId);

        /// <summary>
        /// Continues the worker's open start of the operation on the machine, or starts the
        /// worker's planned job there that is neither completed nor cancelled (one without a
        /// machine gets this one), or a new planned job.
        /// </summary>
        public StartedJob TryStartOperation()
            => Executor.ExecuteMethod(
                () =>
                {
                    var user = _userRepository.SelectedUser;
                    var operation = _orderRepository.SelectedOperation;
                    // Without a selected worker or operation nothing is started and null is
                    // returned.
                    if (user == null || operation == null) return null;

                    var mergedMachine = _machineCenterRepository.SelectedMergedMachines;
                    // machineId stays null when no merged machine or no machine is selected.
                    var machineId = mergedMachine?.Machine?.ID;
                    // One timestamp serves the planned job's start date and the new start, so they
                    // match exactly.
                    var now = DateTime.Now;

                    using (var context = new ProductionDbContext())
                    {
                        // An unended start of this worker on this operation and machine is
                        // returned as it is, so a repeated start does not create a second row.
                        var open = context.ProductionOrderStartedJobs
                            .Where(x => x.DateEnd == null && x.PlannedJob.WorkerId == user.ID
                                        && x.PlannedJob.OperationID == operation.ID && x.MachineID == machineId)
                            .Select(x => (int?)x.Id)
                            .FirstOrDefault();
                        if (open != null)
                            return JobService.GetStartedJob(context, _mapper, open.Value);

                        // Cancelled, completed and operation-completed jobs are left out, and a
                        // null status counts as open. Ordering by MachineID == null puts jobs
                        // already on this machine first (false sorts before true), then the oldest
                        // Id. For example, job 7 without a machine and job 9 on the machine give
                        // job 9.
                        var plannedJobs = context.ProductionOrderPlannedJobs
                            .Where(x => x.WorkerId == user.ID && x.OperationID == operation.ID
                                        && (x.JobStatus == null || (x.JobStatus != JobStatusCodes.Cancelled && x.JobStatus != (int)JobStatus.Completed))
                                        && x.OperationCompleted != true
                                        && (x.MachineID == machineId || x.MachineID == null))
                            .OrderBy(x => x.MachineID == null)
                            .ThenBy(x => x.Id)
                            .ToList();
                        var plannedJob = plannedJobs.FirstOrDefault();
                        // With no candidate, a new planned job for the operation's whole planned
                        // quantity is created; the SaveChanges below inserts it.
                        if (plannedJob == null)
                        {
                            plannedJob = new ProductionOrderPlannedJob
                            {
                                WorkerId = user.ID,
                                WorkerName = user.Name,
                                OperationID = operation.ID,
                                OperationDate = now,
                                QTYPlanned = operation.QTYPlanned,
                                OperationCompleted = false
                            };
                            context.ProductionOrderPlannedJobs.Add(plannedJob);
                        }

                        // A job without a machine takes the selected one, and a job that already
                        // has a machine keeps it. mergedMachine cannot be null here because
                        // machineId was read from it.
                        if (plannedJob.MachineID == null && machineId != null)
                        {
                            plannedJob.MachineID = machineId;
                            plannedJob.MachineName = mergedMachine.Machine.Name;
                            plannedJob.MachineCenterName = mergedMachine.MachineCenter?.Name;
                        }

                        plannedJob.JobStatus = (int)JobStatus.Started;
                        // The first start date is kept, so a stopped job that is started again
                        // keeps its original DateStart.
                        plannedJob.DateStart = plannedJob.DateStart ?? now;

                        // The start links to the planned job by navigation, so a new planned job
                        // and its start go in together on the next save.
                        var startedJob = new ProductionOrderStartedJob { DateStart = now, PlannedJob = plannedJob, MachineID = machineId };
                        context.ProductionOrderStartedJobs.Add(startedJob);

                        context.SaveChanges();
                        // The result is read back by the key that the save just set.
                        return JobService.GetStartedJob(context, _mapper, startedJob.Id);
                    }
                },
                ReportServicesMethod.TryStartOperation);

        /// <summary>
        /// Writes the report of the selected worker's open start, ends the start, adds the
        /// quantities to the planned job and the order operation and, with finish, marks the
        /// planned job and the report completed. The worker keeps the started job with its
        /// report.
        /// </summary>
        public Tuple<bool, string> StopOperation(bool finish, double good, double scrap)
            => Executor.ExecuteMethod(
                () =>
                {
                    var user = _userRepository.SelectedUser;
                    // The start to close comes from the selected user, not from the selected
                    // operation; no user or no started job returns the error text.
                    var startedJobId = user?.StartedJob?.Id;
                    if (startedJobId == null)
                        return Tuple.Create(false, _languageManager.CommonManager.Error);

                    using (var context = new ProductionDbContext())
                    {
                        // The planned job and its order operation are loaded with the start so
                        // both can be updated and saved in this context.
                        var startedJob = context.ProductionOrderStartedJobs
                            .Include(x => x.PlannedJob.OrderOperation)
                            .FirstOrDefault(x => x.Id == startedJobId.Value);
                        // A start that no longer exists or already has DateEnd was reported
                        // before, and this check keeps its quantities from being added twice.
                        if (startedJob == null || startedJob.DateEnd != null)
                            return Tuple.Create(false, _languageManager.CommonManager.TheOperationHasAlreadyBeenReported);

                        var now = DateTime.Now;
                        var goodQuantity = (decimal)good;
                        var scrapQuantity = (decimal)scrap;
                        var plannedJob = startedJob.PlannedJob;
                        var orderOperation = plannedJob.OrderOperation;

                        // WorkHours is the time from the start's DateStart to now, rounded to 4
                        // places; a start at 08:00 stopped at 09:20 gives 1.3333.
                        var finishedJob = new ProductionOrderJob
                        {
                            UserIDExt = user.ERPUserID,
                            WorkerID = user.ID,
                            UserName = user.Name,
                            OperationID = plannedJob.OperationID,
                            OrderID = orderOperation?.OrderId,
                            MachineID = startedJob.MachineID,
                            DateStart = startedJob.DateStart,
                            DateEnd = now,
                            OperationDate = now,
                            QTYMaked = goodQuantity,
                            QTYRotten = scrapQuantity,
                            WorkHours = Math.Round((decimal)(now - startedJob.DateStart).TotalHours, 4),
                            OperationCompleted = finish
                        };
                        context.ProductionOrderJobs.Add(finishedJob);

                        // Setting DateEnd and linking the report is what the already-reported
                        // check above tests on a later call.
                        startedJob.DateEnd = now;
                        startedJob.FinishedJob = finishedJob;

                        // Quantities add to the earlier reports of the same planned job; 10 good
                        // before plus 4 now gives 14.
                        plannedJob.QTYMaked = (plannedJob.QTYMaked ?? 0) + goodQuantity;
                        plannedJob.QTYRotten = (plannedJob.QTYRotten ?? 0) + scrapQuantity;
                        // Without finish the job becomes Stopped and TryStartOperation can pick it
                        // again. With finish it becomes Completed, and that search leaves it out.
                        plannedJob.JobStatus = (int)(finish ? JobStatus.Completed : JobStatus.Stopped);
                        if (finish)
                        {
                            plannedJob.OperationCompleted = true;
                            plannedJob.DateEnd = now;
                        }

                        // The order operation's totals grow by the same amounts; a planned job
                        // without an order operation updates only itself.
                        if (orderOperation != null)
                        {
                            orderOperation.QTYProduced = (orderOperation.QTYProduced ?? 0) + goodQuantity;
                            orderOperation.QTYRejected = (orderOperation.QTYRejected ?? 0) + scrapQuantity;
                        }

                        context.SaveChanges();

                        // The user keeps the reloaded start, now with DateEnd set, so a second
                        // stop on it returns the already-reported message.
                        user.StartedJob = JobService.GetStartedJob(context, _mapper, startedJob.Id);
                        return Tuple.Create(true, string.Empty);
                    }
                },
                ReportServicesMethod.StopOperation,
                finish,
                good,
                scrap) ?? Tuple.Create(false, _languageManager.CommonManager.Error);
    }
}
