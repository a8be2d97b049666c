/*
 * Exercises the no-dish cancellation card, where dishes of the order are checked before
 * cancelling. Each till holds one order with two items: Till.Pizza, which is in the host's
 * products, and a product that is not. A test picks either the virtual cause the cause service
 * adds or the host's own cause. It then checks when cancel is enabled, the comment built from the
 * checked item ids, stop-listing per product, and the host version below which the stop-list
 * button is off.
 */
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Plugin.App.Enums;
using Plugin.App.Interfaces;
using Plugin.App.Wpf.ViewModel.Notification;
using Plugin.App.Wpf.ViewModel.Order;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Orders;
using Xunit;

namespace Plugin.App.Tests
{
    public class NoDishTests
    {
        /// <summary>
        /// Never added to host.Products, unlike Till.Pizza, which is why stop-listing it is
        /// expected to fail.
        /// </summary>
        private static readonly Product Unknown = new Product { Name = "Снятое блюдо" };

        /// <summary>
        /// Returns the till undisposed; each caller disposes it with a using.
        /// </summary>
        private static (Till Till, DeliveryOrder Order) NewTill(string version = "8.6.0.0")
        {
            var order = Till.Order(1);
            order.Items.Add(new OrderItem { Product = Unknown, Price = 200 });
            var till = new Till(host =>
            {
                host.Orders.Add(order);
                host.CancelCauses.Add(new DeliveryCancelCause { Name = "Клиент отказался" });
                host.ApplicationVersion = version;
            });
            till.StartOrders();
            return (till, order);
        }

        /// <summary>
        /// Picks the single cause with the given IsVirtual: true is the one the cause service adds,
        /// false is the host's "Клиент отказался".
        /// </summary>
        private static CauseNoDishViewModel DishCard(Till till, DeliveryOrder order, bool isVirtual) =>
            new CauseNoDishViewModel(till.Get<IOrderService>(), Till.View(order, OrderViewState.NoDishCause,
                till.Get<ICauseService>().GetCancelCauseList().Single(c => c.IsVirtual == isVirtual)));

        [Fact]
        public async Task NoDish_CancelIsEnabledOnlyWithACheckedDish_AndTheCommentHoldsTheCheckedPositions()
        {
            var (till, order) = NewTill();
            using var _ = till;
            var card = DishCard(till, order, isVirtual: true);
            // With nothing checked, cancel is disabled.
            Assert.False(await card.CancelOrderCommand.CanExecute.FirstAsync());

            // A click toggles a dish's check; DishList[1] is the second item, the unknown product.
            await card.ClickEventCommand.Execute(card.DishList[1]);
            Assert.True(await card.CancelOrderCommand.CanExecute.FirstAsync());
            await card.CancelOrderCommand.Execute();

            var cancelCard = till.Views.Last();
            Assert.Equal(OrderViewState.CancelCard, cancelCard.State);
            // Cancelling under the virtual cause hands the cancel card the host's first cause.
            Assert.Equal(till.Host.CancelCauses[0].Id, cancelCard.CancelCause.Id);
            // The comment is the virtual cause's name "Нет блюда" followed by JSON whose dishIds
            // hold the checked item ids.
            Assert.Equal("Нет блюда{\"dishIds\":[\"" + order.Items[1].Id + "\"]}", cancelCard.Comment);

            // A second click unchecks the dish and disables cancel again.
            await card.ClickEventCommand.Execute(card.DishList[1]);
            Assert.False(await card.CancelOrderCommand.CanExecute.FirstAsync());
        }

        [Fact]
        public async Task NoDish_WithAHostCause_TheCommentIsTheJsonAlone()
        {
            var (till, order) = NewTill();
            using var _ = till;
            var card = DishCard(till, order, isVirtual: false);

            await card.ClickEventCommand.Execute(card.DishList[0]);
            await card.CancelOrderCommand.Execute();

            // Under a host cause, no name prefix is added to the JSON.
            Assert.Equal("{\"dishIds\":[\"" + order.Items[0].Id + "\"]}", till.Views.Last().Comment);
        }

        [Fact]
        public async Task CancelWithStopList_PutsCheckedProductsOnTheStopList_NotifyingEachSuccessAndFailure()
        {
            var (till, order) = NewTill();
            using var _ = till;
            var notifications = new NotificationManagerViewModel(till.Get<INotificationService>());
            var card = DishCard(till, order, isVirtual: true);
            Assert.True(card.IsEnableStopListButton);

            // Both dishes are checked: the pizza, which the host knows, and the unknown product.
            await card.ClickEventCommand.Execute(card.DishList[0]);
            await card.ClickEventCommand.Execute(card.DishList[1]);
            await card.CancelOrderWithStopListCommand.Execute();

            // Only the pizza reaches the stop list.
            Assert.Equal(new[] { Till.Pizza }, till.Host.StopList);
            // One success and one failure notification are expected; titles are sorted because
            // their arrival order is not fixed.
            Assert.Equal(new[] { "Стоп-лист", "Стоп-лист: ошибка" }, notifications.NotificationList.Select(n => n.Title).OrderBy(t => t));
            // The cancel card still follows even though one product failed.
            Assert.Equal(OrderViewState.CancelCard, till.Views.Last().State);
        }

        [Fact]
        public void CancelWithStopList_IsOffBeforeHostVersion86()
        {
            var (till, order) = NewTill("8.5.2.0");
            using var _ = till;

            Assert.False(DishCard(till, order, isVirtual: true).IsEnableStopListButton);
        }
    }
}
