// Stand-in for iikoFront's plug-in API (Resto.Front.Api V8): the services that the host hands the plug-in.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Attributes.JetBrains;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    /// <summary>The class that iikoFront creates when it loads the plug-in; Dispose unloads it.</summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    /// <summary>Set by the host before it creates the plug-in.</summary>
    public static class PluginContext
    {
        public static IOperationService Operations { get; set; }

        public static INotificationService Notifications { get; set; }

        public static IPluginIntegrationService Integration { get; set; }
    }

    public interface INotificationService
    {
        IObservable<EntityChangedEventArgs<IDeliveryOrder>> DeliveryOrderChanged { get; }
    }

    public interface IPluginIntegrationService
    {
        string GetApplicationVersion();

        string GetConfigsDirectoryPath();
    }

    /// <summary>Changes gathered here take effect on IOperationService.SubmitChanges.</summary>
    public interface IEditSession
    {
        void ChangeDeliveryConfirmTime(DateTime? confirmTime, IDeliveryOrder order);

        void DeletePrintedOrderItems(string comment, WriteoffOptions writeoffOptions, IDeliveryOrder order, IEnumerable<IOrderRootItem> items);
    }

    public interface IOperationService
    {
        IEnumerable<IDeliveryOrder> GetDeliveryOrders();

        [CanBeNull]
        IDeliveryOrder GetDeliveryOrderById(Guid id);

        IEditSession CreateEditSession();

        void SubmitChanges(IEditSession editSession, ICredentials credentials);

        void PrintOrderItems(IDeliveryOrder order, IEnumerable<IOrderRootItem> items, ICredentials credentials);

        bool IsAllCafeSessionsClosed();

        void AddErrorMessage(string message, string source, TimeSpan timeout);

        IEnumerable<IDeliveryCancelCause> GetDeliveryCancelCauses();

        [CanBeNull]
        IDeliveryCancelCause GetDeliveryCancelCauseById(Guid id);

        IEnumerable<IRemovalType> GetActiveRemovalTypes();

        void UnprocessPayment(IDeliveryOrder order, IPaymentItem payment, ICredentials credentials);

        void DeleteExternalPaymentItem(IPaymentItem payment, IDeliveryOrder order, ICredentials credentials);

        void CancelNewDelivery(IDeliveryOrder order, IDeliveryCancelCause cancelCause, string comment, ICredentials credentials);

        IProduct GetProductById(Guid id);

        void AddProductToStopList(IProduct product, ICredentials credentials);

        ICredentials GetCredentials();

        /// <summary>Adds a button to the host's plug-ins menu; disposing the result removes it.</summary>
        IDisposable AddButtonToPluginsMenu(string caption, Action<IViewManager> callback);
    }
}

namespace Resto.Front.Api.Attributes.JetBrains
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Parameter)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }
}

namespace Resto.Front.Api.UI
{
    /// <summary>The host's windows; the host hands it to a plug-ins menu button.</summary>
    public interface IViewManager
    {
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface ICredentials
    {
    }
}

namespace Resto.Front.Api.Data.Common
{
    public enum EntityEventType
    {
        Insert,
        Update
    }

    public class EntityChangedEventArgs<T>
    {
        public EntityChangedEventArgs(EntityEventType eventType, T entity)
        {
            EventType = eventType;
            Entity = entity;
        }

        public EntityEventType EventType { get; }

        public T Entity { get; }
    }
}

namespace Resto.Front.Api.Exceptions
{
    public class ConstraintViolationException : Exception
    {
        public ConstraintViolationException(string message) : base(message)
        {
        }
    }

    public class CannotCancelNotNewDeliveryException : Exception
    {
        public CannotCancelNotNewDeliveryException(string message) : base(message)
        {
        }
    }

    public class CannotUseInactiveEntityException : Exception
    {
        public CannotUseInactiveEntityException(string message) : base(message)
        {
        }
    }
}
