/*
 * Resets the worker's current choice by setting the order repository's selected operation and the
 * machine-center repository's selected merged machines to null, both inside one Executor call
 * tagged CleanSelectedOperation.
 */
using Lorvomex.MF.Reports.Common;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;

namespace Lorvomex.MF.Reports.Services
{
    /// <summary>
    /// Clears the worker's choices so the next operation starts from scratch.
    /// </summary>
    public class CleanerService : ICleanerService
    {
        private readonly IOrderRepository _orderRepository;
        private readonly IMachineCenterRepository _machineCenterRepository;

        public MethodExecutor<CleanerServiceMethod> Executor { get; } = new MethodExecutor<CleanerServiceMethod>();

        public CleanerService(IOrderRepository orderRepository, IMachineCenterRepository machineCenterRepository)
        {
            _orderRepository = orderRepository;
            _machineCenterRepository = machineCenterRepository;
        }

        /// <summary>
        /// Both selections are cleared in the same call, so no merged-machine choice is left over
        /// from an operation that is no longer selected.
        /// </summary>
        public void CleanSelectedOperation()
            => Executor.ExecuteMethod(
                () =>
                {
                    _orderRepository.SelectedOperation = null;
                    _machineCenterRepository.SelectedMergedMachines = null;
                },
                CleanerServiceMethod.CleanSelectedOperation);
    }
}
