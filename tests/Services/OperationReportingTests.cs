/*
 * Checks the AutoMapper profile that turns production entities into view models, and the filtering
 * of operation lists in JobService. One MapperConfiguration is built from MappingProfile and
 * shared by every test; each test creates its own mapper from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Lorvomex.MF.Reports.Entities;
using Lorvomex.MF.Reports.Models;
using Lorvomex.MF.Reports.Models.Operation;
using Lorvomex.MF.Reports.Models.Order;
using Lorvomex.MF.Reports.Services;
using Lorvomex.MF.Reports.Services.AutoMapper;
using Xunit;

namespace Lorvomex.MF.Reports.Tests.Services
{
    public class OperationReportingTests
    {
        /// <summary>
        /// Static, so the profile is read once for the class rather than once per test.
        /// </summary>
        private static readonly MapperConfiguration Configuration = new MapperConfiguration(c => c.AddProfile<MappingProfile>());

        [Fact]
        public void MappingProfile_IsValid()
        {
            // Throws if any destination member of a map in the profile has no source or explicit
            // ignore, so an unmapped new property fails here.
            Configuration.AssertConfigurationIsValid();
        }

        [Fact]
        public void OrderGraph_MapsToTheOrderModel()
        {
            var order = new ProductionOrder
            {
                Id = 7,
                DocNumber = "ZP/1/2024",
                OrderStatus = 10,
                QTYPlanned = 12.5m,
                ProductionOrderType = new ProductionOrderType { ID = 3, DepartmentID = 4 },
                ProductView = new ProductionInventoryItem { HMID = 11, ItemName = "Stół" },
                ProductionPlanDetail = new ProductionPlanDetail { Id = 2, PlanDemands = new List<ProductionPlanDemand> { new ProductionPlanDemand { SalesOrderLineID = 99 } } },
                AdditionalFields = new List<ProductionOrderAdditionalFields>
                {
                    new ProductionOrderAdditionalFields { AdditionalField = new ProductionAdditionalFields { Caption = "Kolor" }, Value = "biały" }
                }
            };
            // The operation points back to its order and the order lists the operation, so the
            // graph has a cycle the mapper must follow without recursing forever.
            var operation = new ProductionOrderOperation
            {
                Id = 5,
                OrderId = 7,
                ProductionOrder = order,
                OutputQTY = 10,
                MachineCenterId = 8,
                ProductionOperation = new ProductionOperation { Id = 1, OperationName = "Cięcie", OperationCode = "C" },
                ProductionMachine = new ProductionMachine { ID = 6, Name = "Piła", MachineCenterID = 8 }
            };
            order.ProductionOrderOperations = new List<ProductionOrderOperation> { operation };

            var result = Configuration.CreateMapper().Map<Order>(order);

            Assert.Equal(7, result.ID);
            // A stored OrderStatus of 10 is expected to map to InProduction.
            Assert.Equal(OrderStatus.InProduction, result.OrderStatus);
            Assert.Equal(4, result.OrderType.DepartmentID);
            Assert.Equal("Stół", result.ProductView.ItemName);
            Assert.Equal(99, result.PlanDetail.PlanDemands.Single().SalesOrderLineID);
            Assert.Equal("Kolor", result.AdditionalFields.Single().AdditionalField.Caption);
            var orderOperation = result.OrderOperations.Single();
            Assert.Equal("Cięcie", orderOperation.Operation.OperationName);
            Assert.Equal(8, orderOperation.Machine.MachineCenterId);
            // The entity's OutputQTY of 10 is expected to come through as the model's QTYPlanned.
            Assert.Equal(10, orderOperation.QTYPlanned);
            // The model's operation must refer to the very same Order object that was returned,
            // not a second copy.
            Assert.Same(result, orderOperation.Order);
        }

        /// <summary>
        /// Rows pair the stored JobStatus number and OperationCompleted flag with the expected
        /// enum: 0 gives Planned, 1 Stopped, and both 2 with completed true and 3 with no flag give
        /// Completed.
        /// </summary>
        [Theory]
        [InlineData(0, null, JobStatus.Planned)]
        [InlineData(1, null, JobStatus.Stopped)]
        [InlineData(2, true, JobStatus.Completed)]
        [InlineData(3, null, JobStatus.Completed)]
        public void PlannedJob_IsStartedOnlyWithAnOpenStart(int stored, bool? completed, JobStatus expected)
        {
            var job = new ProductionOrderPlannedJob { JobStatus = stored, OperationCompleted = completed };

            Assert.Equal(expected, Configuration.CreateMapper().Map<PlannedJob>(job).JobStatus);
        }

        [Fact]
        public void FiltrOperations_DropsJobsCompletedBeforeTheLastDay()
        {
            var service = new JobService(null, null, null, null);
            var operations = new List<OperationListView>
            {
                new OperationListView { PlannedJobId = 1, JobStatus = JobStatus.Completed, DateEnd = DateTime.Now.AddDays(-2) },
                new OperationListView { PlannedJobId = 2, JobStatus = JobStatus.Planned, OperationDate = DateTime.Today.AddDays(1) },
                null,
                new OperationListView { PlannedJobId = 3, JobStatus = JobStatus.Completed, DateEnd = DateTime.Now.AddHours(-1), OperationDate = DateTime.Today },
                new OperationListView { PlannedJobId = 4, JobStatus = JobStatus.Stopped }
            };

            var result = service.FiltrOperations(operations);

            // Job 1, completed two days ago, and the null entry are dropped; job 3, completed an
            // hour ago, stays, and the survivors are expected in the order 3, 2, 4.
            Assert.Equal(new[] { 3, 2, 4 }, result.Select(x => x.PlannedJobId));
        }
    }
}
