// Stand-in for iikoFront's plug-in API (Resto.Front.Api V8): the host's data, as interfaces and the plain classes
// that the in-memory host (FrontHost) keeps.
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Kitchen;
using Resto.Front.Api.Data.Organization;

namespace Resto.Front.Api.Data.Assortment
{
    public interface IProduct
    {
        Guid Id { get; }

        string Name { get; }

        string MeasuringUnit { get; }
    }

    public class Product : IProduct
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public string Name { get; set; }

        public string MeasuringUnit { get; set; }
    }
}

namespace Resto.Front.Api.Data.Brd
{
    public interface IDeliveryCancelCause
    {
        Guid Id { get; }

        string Name { get; }

        bool IsDeleted { get; }
    }

    public class DeliveryCancelCause : IDeliveryCancelCause
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public string Name { get; set; }

        public bool IsDeleted { get; set; }
    }

    public interface IMarketingSource
    {
        string Name { get; }
    }

    public class MarketingSource : IMarketingSource
    {
        public string Name { get; set; }
    }
}

namespace Resto.Front.Api.Data.Organization
{
    public enum OrderServiceTypes
    {
        Common,
        DeliveryByCourier,
        DeliveryByClient
    }
}

namespace Resto.Front.Api.Data.Kitchen
{
    public enum OrderItemStatus
    {
        New,
        Cooking,
        Ready
    }
}

namespace Resto.Front.Api.Data.Orders
{
    public enum OrderStatus
    {
        New,
        Active,
        Cancelled
    }

    public enum PaymentStatus
    {
        NotProcessed,
        Processed
    }

    public enum PaymentTypeKind
    {
        Cash,
        Card,
        External
    }

    public enum WriteoffType
    {
        NoWriteoff,
        Cafe
    }

    public interface IRemovalType
    {
        string Name { get; }

        WriteoffType WriteoffType { get; }
    }

    public class RemovalType : IRemovalType
    {
        public string Name { get; set; }

        public WriteoffType WriteoffType { get; set; }
    }

    public class WriteoffOptions
    {
        private WriteoffOptions(IRemovalType removalType) => RemovalType = removalType;

        public IRemovalType RemovalType { get; }

        public static WriteoffOptions WithoutWriteoff(IRemovalType removalType) => new WriteoffOptions(removalType);
    }

    public interface IPaymentType
    {
        PaymentTypeKind Kind { get; }

        string Name { get; }
    }

    public class PaymentType : IPaymentType
    {
        public PaymentTypeKind Kind { get; set; }

        public string Name { get; set; }
    }

    public interface IPaymentItem
    {
        Guid Id { get; }

        PaymentStatus Status { get; }

        IPaymentType Type { get; }

        bool IsProcessedExternally { get; }

        decimal Sum { get; }
    }

    public class PaymentItem : IPaymentItem
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public PaymentStatus Status { get; set; }

        public IPaymentType Type { get; set; }

        public bool IsProcessedExternally { get; set; }

        public decimal Sum { get; set; }
    }

    public interface IOrderModifierItem
    {
        IProduct Product { get; }

        decimal Amount { get; }
    }

    public class OrderModifierItem : IOrderModifierItem
    {
        public IProduct Product { get; set; }

        public decimal Amount { get; set; }
    }

    public interface IOrderRootItem
    {
        Guid Id { get; }

        OrderItemStatus Status { get; }

        DateTime? PrintTime { get; }

        bool Deleted { get; }

        IProduct Product { get; }

        decimal Amount { get; }

        decimal Price { get; }

        decimal ResultSum { get; }

        IReadOnlyList<IOrderModifierItem> AssignedModifiers { get; }
    }

    public class OrderItem : IOrderRootItem
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public OrderItemStatus Status { get; set; }

        public DateTime? PrintTime { get; set; }

        public bool Deleted { get; set; }

        public IProduct Product { get; set; }

        public decimal Amount { get; set; } = 1;

        public decimal Price { get; set; }

        public decimal ResultSum => Amount * Price;

        public List<IOrderModifierItem> AssignedModifiers { get; } = new List<IOrderModifierItem>();

        IReadOnlyList<IOrderModifierItem> IOrderRootItem.AssignedModifiers => AssignedModifiers;
    }

    public interface IDeliveryOrder
    {
        Guid Id { get; }

        int Number { get; }

        OrderStatus Status { get; }

        IReadOnlyList<IOrderRootItem> Items { get; }

        IReadOnlyList<IPaymentItem> Payments { get; }

        decimal ResultSum { get; }

        OrderServiceTypes OrderServiceType { get; }

        IMarketingSource MarketingSource { get; }

        string Zone { get; }

        string Comment { get; }

        DateTime OpenTime { get; }

        /// <summary>The expected delivery time.</summary>
        DateTime DeliveryDate { get; }

        /// <summary>The time left until DeliveryDate.</summary>
        TimeSpan Duration { get; }

        DateTime? ConfirmTime { get; }

        IDeliveryCancelCause CancelCause { get; }
    }

    public class DeliveryOrder : IDeliveryOrder
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public int Number { get; set; }

        public OrderStatus Status { get; set; }

        public List<IOrderRootItem> Items { get; } = new List<IOrderRootItem>();

        /// <summary>Replaced, not changed, by the host: a list that the plug-in reads stays as it was.</summary>
        public List<IPaymentItem> Payments { get; set; } = new List<IPaymentItem>();

        public decimal ResultSum => Items.Where(item => !item.Deleted).Sum(item => item.ResultSum);

        public OrderServiceTypes OrderServiceType { get; set; } = OrderServiceTypes.DeliveryByCourier;

        public IMarketingSource MarketingSource { get; set; }

        public string Zone { get; set; }

        public string Comment { get; set; }

        public DateTime OpenTime { get; set; } = DateTime.Now;

        public DateTime DeliveryDate { get; set; } = DateTime.Now.AddHours(1);

        public TimeSpan Duration => DeliveryDate - DateTime.Now;

        public DateTime? ConfirmTime { get; set; }

        public IDeliveryCancelCause CancelCause { get; set; }

        public string CancelComment { get; set; }

        IReadOnlyList<IOrderRootItem> IDeliveryOrder.Items => Items;

        IReadOnlyList<IPaymentItem> IDeliveryOrder.Payments => Payments;
    }
}
