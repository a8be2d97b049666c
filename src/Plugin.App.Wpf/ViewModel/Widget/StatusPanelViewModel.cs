/*
 * Counts the orders the status panel shows. It keeps the last status of each order id from
 * ChangeOrderStatusEvent, handled on ReactiveUI's main-thread scheduler, and recomputes all four
 * counters after each event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Plugin.App.Enums;
using Plugin.App.Helpers;
using Plugin.App.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Plugin.App.Wpf.ViewModel.Widget
{
    public class StatusPanelViewModel : ReactiveObject
    {
        /// <summary>
        /// Статусы заказов виджета по id заказа
        /// </summary>
        private readonly Dictionary<Guid, DeliveryOrderStatus?> _orderStatuses = new Dictionary<Guid, DeliveryOrderStatus?>();

        [Reactive] public int CountOrders { get; set; }
        [Reactive] public int CountNewOrders { get; set; }
        [Reactive] public int CountPendingOrders { get; set; }
        [Reactive] public int CountOverdueOrders { get; set; }

        public StatusPanelViewModel()
        {
            RxPluginEventHelper.ChangeOrderStatusEvent
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(ChangeOrderStatus);
        }

        private void ChangeOrderStatus(EntityOrderListEvent orderEvent)
        {
            // Removing an unknown id does nothing. Update adds a new entry or overwrites an
            // existing one, so repeated updates of one order never count it twice.
            if (orderEvent.EventType == OrderListEventType.Remove)
                _orderStatuses.Remove(orderEvent.OrderStatusInfo.OrderId);
            else
                _orderStatuses[orderEvent.OrderStatusInfo.OrderId] = orderEvent.OrderStatusInfo.Status;

            // Example: statuses New, Pending and null give 3 orders, 1 new, 1 pending and 0
            // overdue. A null status counts only in the total.
            CountOrders = _orderStatuses.Count;
            CountNewOrders = _orderStatuses.Values.Count(status => status == DeliveryOrderStatus.New);
            CountPendingOrders = _orderStatuses.Values.Count(status => status == DeliveryOrderStatus.Pending);
            CountOverdueOrders = _orderStatuses.Values.Count(status => status == DeliveryOrderStatus.Overdue);
        }
    }
}
