/*
 * Order id with an optional status; Status is null when ChangeOrderStatus is given null.
 */
using System;
using Plugin.App.Enums;

namespace Plugin.App.Models
{
    public class EntityOrderStatus
    {
        public Guid OrderId { get; set; }

        public DeliveryOrderStatus? Status { get; set; }
    }
}
