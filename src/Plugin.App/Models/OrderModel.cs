/*
 * Bindable state of one delivery order for the UI, covering status, sums, source, timing and dish
 * lines. ReactiveUI.Fody turns each [Reactive] property into one that raises PropertyChanged when
 * set.
 */
using System;
using System.Collections.ObjectModel;
using Plugin.App.Enums;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Resto.Front.Api.Data.Organization;

namespace Plugin.App.Models
{
    public class OrderModel : ReactiveObject
    {
        [Reactive]
        public DeliveryOrderStatus Status { get; set; }

        [Reactive]
        public decimal OrderSum { get; set; }

        [Reactive]
        public bool IsPaymentOrder { get; set; }

        [Reactive]
        public OrderServiceTypes DeliveryType { get; set; }

        [Reactive]
        public Uri DeliverySource { get; set; }

        [Reactive]
        public bool IsOwnDelivery { get; set; }

        [Reactive]
        public DateTime CreateTimeOrder { get; set; }

        [Reactive]
        public string DeliveryZone { get; set; }

        [Reactive]
        public string Comment { get; set; }

        [Reactive]
        public int OrderNumber { get; set; }

        [Reactive]
        public TimeSpan Duration { get; set; }
        
        [Reactive]
        public int StepTimeTransfer { get; set; }

        [Reactive]
        public Guid OrderId { get; set; }

        /// <summary>
        /// Replacing DishList raises PropertyChanged, but adding or removing dishes only raises the
        /// collection's own CollectionChanged, so a view needs both to catch every change.
        /// </summary>
        [Reactive]
        public ObservableCollection<OrderDishDto> DishList { get; set; }

        [Reactive]
        public TimeSpan TimeTransfer { get; set; }

        [Reactive]
        public DateTime ExpectedDeliverTime { get; set; }

        /// <summary>
        /// DishList starts as an empty collection so callers can add dishes without a null check.
        /// </summary>
        public OrderModel()
        {
            DishList = new ObservableCollection<OrderDishDto>();
        }
    }
}
