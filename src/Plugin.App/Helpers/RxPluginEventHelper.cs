/*
 * Static Rx subjects act as an in-process event bus for the plugin. Helper methods wrap order
 * navigation, order list status changes and widget button status into event objects and push them
 * with OnNext to every current subscriber.
 */
using System;
using System.Reactive.Subjects;
using Plugin.App.Enums;
using Plugin.App.Models;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Helpers
{
    public static class RxPluginEventHelper
    {
        public static readonly ISubject<EntityPluginViewEvent<IDeliveryOrder>> ChangeOrderView =
            new Subject<EntityPluginViewEvent<IDeliveryOrder>>();

        public static readonly ISubject<EntityOrderListEvent> ChangeOrderStatusEvent =
            new Subject<EntityOrderListEvent>();
        
        /// <summary>
        /// A BehaviorSubject starting at false, so a new subscriber immediately gets the last
        /// published activation flag; the other subjects only deliver events raised after
        /// subscribing.
        /// </summary>
        public static readonly ISubject<bool> ViewIsOrderChanged = new BehaviorSubject<bool>(false);
        
        public static readonly ISubject<DeliveryOrderStatus> StatusToWidgetButton = new Subject<DeliveryOrderStatus>();
        
        public static void StatusButton(DeliveryOrderStatus deliveryOrderStatus)
        {
            StatusToWidgetButton.OnNext(deliveryOrderStatus);
        }

        /// <summary>
        /// Status defaults to New only when the argument is omitted; passing null explicitly
        /// publishes an event whose Status is null.
        /// </summary>
        public static void ChangeOrderStatus(this Guid orderId, OrderListEventType orderEventType, DeliveryOrderStatus? orderStatus = DeliveryOrderStatus.New)
        {
            ChangeOrderStatusEvent.OnNext(new EntityOrderListEvent
            {
                OrderStatusInfo = new EntityOrderStatus
                {
                    OrderId = orderId,
                    Status = orderStatus
                },
                EventType = orderEventType
            });
        }

        public static void NavigateOrderView(this IDeliveryOrder order, OrderViewState state,
                                             DeliveryCancelCauseDto cancelCause = null, double height = 0,
                                             string comment = null)
        {
            ChangeOrderView.OnNext(new EntityPluginViewEvent<IDeliveryOrder>(order, state, cancelCause, height, comment));
        }
    }
}
