/*
 * Checks which host orders the order list holds. New and Active orders with New or Ready items are
 * listed; Cancelled orders and orders with only Cooking items are not. Orders inserted or
 * cancelled on the host in quick succession must all be taken in or dropped.
 */
using System.Linq;
using DynamicData;
using Resto.Front.Api.Data.Kitchen;
using Resto.Front.Api.Data.Orders;
using Xunit;

namespace Plugin.App.Tests
{
    public class OrderListTests
    {
        [Fact]
        public void OrderList_HoldsNewAndActiveOrdersWithNewOrReadyItems_TakesInsertedAndDropsLeaving()
        {
            using var till = new Till(host =>
            {
                host.Orders.Add(Till.Order(1));
                host.Orders.Add(Till.Order(2, OrderStatus.Active, OrderItemStatus.Ready));
                host.Orders.Add(Till.Order(3, OrderStatus.Cancelled));
                host.Orders.Add(Till.Order(4, itemStatus: OrderItemStatus.Cooking));
            });
            var list = till.StartOrders().OrderListConnect().AsObservableCache();
            // Order 3 is Cancelled and order 4 has only a Cooking item, so just 1 and 2 are
            // listed.
            Assert.Equal(new[] { 1, 2 }, list.Items.Select(o => o.Number).OrderBy(n => n));

            // inserted or leaving within half a second of each other, every one of them counts
            till.Host.InsertOrder(Till.Order(5));
            till.Host.InsertOrder(Till.Order(6));
            // The two listed orders plus the two inserted make 4.
            Till.Eventually(() => list.Count == 4);

            // The first two host orders are 1 and 2; each is cancelled and then announced with
            // UpdateOrder.
            foreach (var leaving in till.Host.Orders.Take(2))
            {
                leaving.Status = OrderStatus.Cancelled;
                till.Host.UpdateOrder(leaving);
            }
            Till.Eventually(() => list.Count == 2);
            // Only the inserted orders 5 and 6 remain.
            Assert.Equal(new[] { 5, 6 }, list.Items.Select(o => o.Number).OrderBy(n => n));
        }
    }
}
