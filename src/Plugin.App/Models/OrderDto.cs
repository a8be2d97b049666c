/*
 * Pairs an order id with its delivery order, view state and an untyped view model reference.
 */
using System;
using Plugin.App.Enums;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Models
{
    public class OrderDto
    {
        public Guid OrderId { get; set; }

        public IDeliveryOrder Order { get; set; }

        public OrderViewState State { get; set; }

        public object OrderVM { get; set; }
    }
}
