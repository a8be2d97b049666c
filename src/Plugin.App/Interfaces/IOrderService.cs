using System;
using System.Collections.Generic;
using DynamicData;
using Plugin.App.Enums;
using Plugin.App.Models;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Interfaces
{
    public interface IOrderService
    {
        /// <summary>
        /// Change sets are keyed by delivery order Id, so a later update of the same order replaces
        /// its entry.
        /// </summary>
        IObservable<IChangeSet<IDeliveryOrder, Guid>> OrderListConnect();

        void Stop();

        void ConfirmOrder(Guid orderId);

        void CancelOrder(Guid cancelCauseId, Guid orderId, string comment);

        void AddStopList(List<OrderDishDto> positionToStopList);

        /// <summary>
        /// The implementation throws InvalidOperationException when the order view is not active or
        /// the order is not in the list.
        /// </summary>
        OrderModel GetOrderModel(Guid orderId);

        void SoundNotification(SoundType type);
    }
}
