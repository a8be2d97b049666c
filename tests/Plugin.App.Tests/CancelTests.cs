/*
 * Drives order cancellation through the plug-in's view models against an in-memory till and checks
 * what the host order ends up with. Each test builds a Till with its own orders and starts the
 * order service. It then either steps through the cause-list, comment and cancel-animation view
 * models or calls CancelOrder directly. Every navigation comes back as a view event that the Till
 * records, so till.Views.Last() shows the state reached. Host effects arrive asynchronously:
 * Till.Eventually polls for them, and a fixed 300 ms sleep comes before any check that something
 * did not change.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using Plugin.App.Enums;
using Plugin.App.Interfaces;
using Plugin.App.Wpf.ViewModel.Notification;
using Plugin.App.Wpf.ViewModel.Order;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Orders;
using Xunit;

namespace Plugin.App.Tests
{
    public class CancelTests
    {
        /// <summary>
        /// Static and shared, so the instance in the host's cause list is the very one compared
        /// with order.CancelCause.
        /// </summary>
        private static readonly DeliveryCancelCause Refused = new DeliveryCancelCause { Name = "Клиент отказался" };

        /// <summary>
        /// Every till in these tests gets the given orders, this one cancel cause and two removal
        /// types: "Без списания" with no write-off and "Списание" with a cafe write-off.
        /// </summary>
        private static Till NewTill(params DeliveryOrder[] orders) => new Till(host =>
        {
            host.Orders.AddRange(orders);
            host.CancelCauses.Add(Refused);
            host.RemovalTypes.Add(new RemovalType { Name = "Без списания", WriteoffType = WriteoffType.NoWriteoff });
            host.RemovalTypes.Add(new RemovalType { Name = "Списание", WriteoffType = WriteoffType.Cafe });
        });

        [Fact]
        public async Task Cancel_WithCauseAndComment_DeletesPrintedItemsReturnsPaymentsAndCancelsTheDelivery()
        {
            var order = Till.Order(1);
            order.Items.Add(new OrderItem { Product = Till.Pizza, Price = 100, PrintTime = DateTime.Now });
            var cash = new PaymentItem { Status = PaymentStatus.Processed, Type = new PaymentType { Name = "Наличные" } };
            var online = new PaymentItem { IsProcessedExternally = true, Type = new PaymentType { Name = "Онлайн" } };
            order.Payments.AddRange(new[] { cash, online });
            using var till = NewTill(order);
            var orders = till.StartOrders();
            var list = orders.OrderListConnect().AsObservableCache();

            var causes = new CauseCancelViewModel(orders, till.Get<ICauseService>(), Till.View(order, OrderViewState.CauseList));
            // The host was given only "Клиент отказался", so "Нет блюда" second in the list must
            // come from the cause service itself.
            Assert.Equal(new[] { "Клиент отказался", "Нет блюда" }, causes.DeliveryCancelCauses.Select(c => c.Name));
            await causes.NavigateToOrder.Execute();
            Assert.Equal(OrderViewState.Order, till.Views.Last().State);

            // Choosing a cause records a CauseComment view, and the comment view model below is
            // built over that latest event.
            await causes.NavigateToCauseCommand.Execute(causes.DeliveryCancelCauses[0]);
            var commentCard = new CauseCommentViewModel(orders, till.Views.Last()) { CauseComment = "Передумал" };
            Assert.Equal(OrderViewState.CauseComment, till.Views.Last().State);
            // Going back to the cause list leaves CauseComment set on commentCard, and the cancel
            // below still carries "Передумал".
            await commentCard.NavigateToCauseList.Execute();
            Assert.Equal(OrderViewState.CauseList, till.Views.Last().State);

            await commentCard.CancelOrderCommand.Execute();
            var cancelCard = till.Views.Last();
            Assert.Equal((OrderViewState.CancelCard, "Передумал"), (cancelCard.State, cancelCard.Comment));
            // The order on the host is checked only after the animation's completed command has
            // run.
            await new CancelAnimationViewModel(orders, cancelCard).CompletedCommand.Execute();

            Till.Eventually(() => order.Status == OrderStatus.Cancelled);
            Assert.Equal((Refused, "Передумал"), (order.CancelCause, order.CancelComment));
            // Index 0 is the unprinted item Till.Order put there, index 1 the printed one, so only
            // the printed item is expected to be deleted.
            Assert.Equal(new[] { false, true }, order.Items.Select(i => i.Deleted));
            // The processed cash payment is set back to NotProcessed and kept, while the
            // externally processed online payment is expected to be gone.
            Assert.Equal(PaymentStatus.NotProcessed, cash.Status);
            Assert.Equal(new[] { cash }, order.Payments);
            // A cancelled order leaves the list cache, which DynamicData fills asynchronously.
            Till.Eventually(() => list.Count == 0);
        }

        [Fact]
        public async Task Cancel_WithoutComment_TakesTheDefaultText()
        {
            var order = Till.Order(4);
            using var till = NewTill(order);
            var orders = till.StartOrders();
            var cause = till.Get<ICauseService>().GetCancelCauseList().First();

            await new CauseCommentViewModel(orders, Till.View(order, OrderViewState.CauseComment, cause)).CancelOrderCommand.Execute();

            // With no comment typed, the text is built from the order number and cause name: order
            // 4 and "Клиент отказался" give "Cancel order 4 with cause Клиент отказался".
            Assert.Equal("Cancel order 4 with cause Клиент отказался", till.Views.Last().Comment);
        }

        [Fact]
        public void Cancel_WithEveryCashSessionClosed_CancelsNothingAndSaysWhy()
        {
            var order = Till.Order(1);
            using var till = NewTill(order);
            // Set after the host is filled, so the till starts with every cash session reported
            // closed.
            till.Host.AllCafeSessionsClosed = true;
            var orders = till.StartOrders();
            var notifications = new NotificationManagerViewModel(till.Get<INotificationService>());

            orders.CancelOrder(Refused.Id, order.Id, "Передумал");

            // One host error message and one notification titled "Error" are expected, and the
            // order stays listed.
            Assert.Single(till.Host.ErrorMessages);
            Assert.Equal("Error", Assert.Single(notifications.NotificationList).Title);
            Assert.Single(orders.OrderListConnect().AsObservableCache().Items);
            // Gives any asynchronous cancellation time to land before checking that the status
            // stayed New.
            Thread.Sleep(300);
            Assert.Equal(OrderStatus.New, order.Status);
        }

        [Fact]
        public void Cancel_WhereTheHostRefuses_InactiveCauseShowsInformation_NotNewDeliveryStays()
        {
            // IsDeleted marks this cause inactive; it is added to the host after the one cause
            // that NewTill gives.
            var inactive = new DeliveryCancelCause { Name = "Старая причина", IsDeleted = true };
            var fresh = Till.Order(1);
            var active = Till.Order(2, OrderStatus.Active);
            using var till = NewTill(fresh, active);
            till.Host.CancelCauses.Add(inactive);
            var orders = till.StartOrders();
            var list = orders.OrderListConnect().AsObservableCache();

            // Two refusals: an inactive cause on a New order, then a valid cause on an Active
            // order, each with an empty comment.
            orders.CancelOrder(inactive.Id, fresh.Id, "");
            orders.CancelOrder(Refused.Id, active.Id, "");

            // Only the inactive cause is expected to show an Information view, and for its own
            // order.
            Till.Eventually(() => till.Views.Any(v => v.State == OrderViewState.Information && v.Entity == fresh));
            Thread.Sleep(300);
            Assert.Equal((OrderStatus.New, OrderStatus.Active), (fresh.Status, active.Status));
            // not cancelled, so still listed
            Assert.Equal(2, list.Count);
            // Neither refused order produces a Remove status event.
            Assert.DoesNotContain(till.Statuses, s => s.EventType == OrderListEventType.Remove);
        }
    }
}
