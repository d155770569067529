/*
 * Lists the workers allowed to report and answers permission questions for the worker held in
 * SelectedUser. Each check reads the database again with a fresh context and caches nothing, so a
 * change to a permission row takes effect on the next call. IsPermitted can report a refusal
 * through the dialog service, in the current language. The department check works through the
 * worker's ERP user id instead of the worker id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Data.DbContext;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Models.Order;
using Lorvomex.MF.Reports.Models.User;

namespace Lorvomex.MF.Reports.Repository.ObsoleteRepository
{
    /// <summary>
    /// The workers of MF.ProductionWorker and the one logged in, with their permissions.
    /// </summary>
    public class UserRepository : IUserRepository
    {
        private readonly IDialogService _dialogService;
        private readonly ILanguageManager _languageManager;

        public UserRepository(IDialogService dialogService, ILanguageManager languageManager)
        {
            _dialogService = dialogService;
            _languageManager = languageManager;
        }

        public User SelectedUser { get; set; }

        /// <summary>
        /// The workers allowed to report work, by name.
        /// </summary>
        public List<User> GetUsers()
        {
            using (var context = new ProductionDbContext())
            {
                // Only rows whose ReportActive is true are returned; a null ReportActive counts as
                // not active.
                return context.ProductionWorkers.AsNoTracking()
                    .Where(w => w.ReportActive == true)
                    .OrderBy(w => w.Name)
                    .Select(w => new User { ID = w.ID, Code = w.Code, Name = w.Name, ERPUserID = w.ERPUserID })
                    .ToList();
            }
        }

        public bool IsPermitted<T>(Func<WorkerPermissions, T> selector, bool showMessage = false)
        {
            var permissions = SelectedUser == null ? null : GetPermissions(SelectedUser.ID);
            // Only a result that is the bool true permits. False, a null bool? or any non-bool
            // value refuses, and so do having no selected worker or no permission row. Example: if
            // the chosen flag is null for this worker, the answer is false.
            var permitted = permissions != null && selector(permissions) is true;
            // The message appears only on refusal, and only when the caller asks for it.
            if (!permitted && showMessage)
                _dialogService.ShowMessage(_languageManager.CommonManager.NoPermission);
            return permitted;
        }

        public bool IsSelectedErpUserPermittedToOrderType(OrderType orderType)
        {
            // An order type without a department is open to anyone, even when no worker is
            // selected. An order type with a department needs a worker with an ERP user id and a
            // rights row for that department.
            if (orderType?.DepartmentID == null)
                return true;
            var erpUserId = SelectedUser?.ERPUserID;
            if (erpUserId == null)
                return false;

            var departmentId = orderType.DepartmentID.Value;
            using (var context = new ProductionDbContext())
            {
                return context.UserRightsToDepartments.Any(r => r.UserId == erpUserId.Value && r.DepartmentId == departmentId);
            }
        }

        /// <summary>
        /// The worker's row of MF.ProductionWorkerPermissions; null when there is none.
        /// </summary>
        private static WorkerPermissions GetPermissions(int workerId)
        {
            using (var context = new ProductionDbContext())
            {
                // If a worker has several rows, one of them is used, in no set order.
                return context.ProductionWorkerPermissions.AsNoTracking()
                    .Where(p => p.WorkerId == workerId)
                    .Select(p => new WorkerPermissions
                    {
                        InventoryIncome = p.InventoryIncome,
                        InventoryIssue = p.InventoryIssue,
                        InventoryTrash = p.InventoryTrash,
                        AttachProductToBom = p.AttachProductToBom,
                        InventoryIssueCorrection = p.InventoryIssueCorrection,
                        InventoryIncomeCorrection = p.InventoryIncomeCorrection,
                        BomTable = p.BomTable,
                        IncomeInventoryChange = p.IncomeInventoryChange,
                        IssueInventoryChange = p.IssueInventoryChange,
                        AttachmentsTechnologyCard = p.AttachmentsTechnologyCard,
                        AttachmentsOrder = p.AttachmentsOrder,
                        AttachmentsOperations = p.AttachmentsOperations,
                        AttachmentPrinting = p.AttachmentPrinting,
                        ChooseProductLabelType = p.ChooseProductLabelType,
                        ProductLabelPrinting = p.ProductLabelPrinting,
                        ChangeOrderDueDate = p.ChangeOrderDueDate,
                        OperationReporting = p.OperationReporting,
                        FinishOrder = p.FinishOrder
                    })
                    .FirstOrDefault();
            }
        }
    }
}
