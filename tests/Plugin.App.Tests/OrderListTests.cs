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
            Assert.Equal(new[] { 1, 2 }, list.Items.Select(o => o.Number).OrderBy(n => n));

            till.Host.InsertOrder(Till.Order(5));
            Till.Eventually(() => list.Items.Any(o => o.Number == 5));

            var first = till.Host.Orders[0];
            first.Status = OrderStatus.Cancelled;
            till.Host.UpdateOrder(first);
            Till.Eventually(() => list.Items.All(o => o.Number != 1));
            Assert.Equal(new[] { 2, 5 }, list.Items.Select(o => o.Number).OrderBy(n => n));
        }
    }
}
