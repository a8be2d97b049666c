/*
 * Payload of ChangeOrderStatusEvent: the event type plus the affected order's id and status.
 */
using Plugin.App.Enums;

namespace Plugin.App.Models
{
    public class EntityOrderListEvent
    {
        public OrderListEventType EventType { get; set; }
        public EntityOrderStatus OrderStatusInfo { get; set; }
    }
}
