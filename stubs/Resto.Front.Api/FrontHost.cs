// Stand-in for iikoFront's plug-in API (Resto.Front.Api V8): a small in-memory host. It keeps its orders, causes,
// products, removal types, cash-session state, version, stop list, error messages and menu buttons, and each call
// reads or changes them; every change of an order is published on DeliveryOrderChanged. Its plain members let a test
// or the example fill it and press a plug-ins menu button.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Kitchen;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public class FrontHost : IOperationService, INotificationService, IPluginIntegrationService, ICredentials, IViewManager
    {
        private readonly Subject<EntityChangedEventArgs<IDeliveryOrder>> _deliveryOrderChanged = new Subject<EntityChangedEventArgs<IDeliveryOrder>>();

        public List<DeliveryOrder> Orders { get; } = new List<DeliveryOrder>();

        public List<DeliveryCancelCause> CancelCauses { get; } = new List<DeliveryCancelCause>();

        public List<Product> Products { get; } = new List<Product>();

        public List<RemovalType> RemovalTypes { get; } = new List<RemovalType>();

        public List<IProduct> StopList { get; } = new List<IProduct>();

        public List<string> ErrorMessages { get; } = new List<string>();

        public Dictionary<string, Action<IViewManager>> MenuButtons { get; } = new Dictionary<string, Action<IViewManager>>();

        /// <summary>
        /// The cash-session state is just this flag, which a test sets; the real
        /// IsAllCafeSessionsClosed reads the host's actual cash sessions.
        /// </summary>
        public bool AllCafeSessionsClosed { get; set; }

        /// <summary>
        /// This is a default that a test can overwrite, whereas the real GetApplicationVersion
        /// gives the version of the running iikoFront.
        /// </summary>
        public string ApplicationVersion { get; set; } = "8.6.0.0";

        public string ConfigsDirectory { get; set; }

        /// <summary>Sets PluginContext to this host, as iikoFront does before it creates the plug-in.</summary>
        public FrontHost Attach()
        {
            PluginContext.Operations = this;
            PluginContext.Notifications = this;
            PluginContext.Integration = this;
            return this;
        }

        public void InsertOrder(DeliveryOrder order)
        {
            Orders.Add(order);
            Publish(order, EntityEventType.Insert);
        }

        /// <summary>Publishes a change that a test or the example made to an order.</summary>
        public void UpdateOrder(DeliveryOrder order) => Publish(order, EntityEventType.Update);

        public void PressMenuButton(string caption) => MenuButtons[caption](this);

        private void Publish(IDeliveryOrder order, EntityEventType eventType) =>
            _deliveryOrderChanged.OnNext(new EntityChangedEventArgs<IDeliveryOrder>(eventType, order));

        private DeliveryOrder Find(IDeliveryOrder order) =>
            Orders.FirstOrDefault(o => o.Id == order.Id) ?? throw new ConstraintViolationException($"Order {order.Id} not found");

        public IObservable<EntityChangedEventArgs<IDeliveryOrder>> DeliveryOrderChanged => _deliveryOrderChanged;

        public string GetApplicationVersion() => ApplicationVersion;

        public string GetConfigsDirectoryPath() => ConfigsDirectory;

        public IEnumerable<IDeliveryOrder> GetDeliveryOrders() => Orders.ToList();

        public IDeliveryOrder GetDeliveryOrderById(Guid id) => Orders.FirstOrDefault(o => o.Id == id);

        public IEditSession CreateEditSession() => new EditSession();

        public void SubmitChanges(IEditSession editSession, ICredentials credentials)
        {
            foreach (var change in ((EditSession)editSession).Changes)
                Publish(change(this), EntityEventType.Update);
        }

        public void PrintOrderItems(IDeliveryOrder order, IEnumerable<IOrderRootItem> items, ICredentials credentials)
        {
            var hostOrder = Find(order);
            foreach (var item in hostOrder.Items.Cast<OrderItem>().Where(i => items.Any(p => p.Id == i.Id)))
            {
                item.PrintTime = DateTime.Now;
                item.Status = OrderItemStatus.Cooking;
            }
            Publish(hostOrder, EntityEventType.Update);
        }

        public bool IsAllCafeSessionsClosed() => AllCafeSessionsClosed;

        /// <summary>
        /// The source and timeout are ignored here, and the message is only kept in ErrorMessages;
        /// the real host shows the message to the user.
        /// </summary>
        public void AddErrorMessage(string message, string source, TimeSpan timeout) => ErrorMessages.Add(message);

        public IEnumerable<IDeliveryCancelCause> GetDeliveryCancelCauses() => CancelCauses.ToList();

        public IDeliveryCancelCause GetDeliveryCancelCauseById(Guid id) => CancelCauses.FirstOrDefault(c => c.Id == id);

        public IEnumerable<IRemovalType> GetActiveRemovalTypes() => RemovalTypes.ToList();

        public void UnprocessPayment(IDeliveryOrder order, IPaymentItem payment, ICredentials credentials)
        {
            var hostOrder = Find(order);
            var item = hostOrder.Payments.OfType<PaymentItem>().FirstOrDefault(p => p.Id == payment.Id && p.Status == PaymentStatus.Processed)
                       ?? throw new ConstraintViolationException($"Payment {payment.Id} is not processed");
            item.Status = PaymentStatus.NotProcessed;
            Publish(hostOrder, EntityEventType.Update);
        }

        public void DeleteExternalPaymentItem(IPaymentItem payment, IDeliveryOrder order, ICredentials credentials)
        {
            var hostOrder = Find(order);
            var remaining = hostOrder.Payments.Where(p => p.Id != payment.Id || !p.IsProcessedExternally).ToList();
            if (remaining.Count == hostOrder.Payments.Count)
                throw new ConstraintViolationException($"Payment {payment.Id} is not external");
            hostOrder.Payments = remaining;
            Publish(hostOrder, EntityEventType.Update);
        }

        public void CancelNewDelivery(IDeliveryOrder order, IDeliveryCancelCause cancelCause, string comment, ICredentials credentials)
        {
            var hostOrder = Find(order);
            if (hostOrder.Status != OrderStatus.New)
                throw new CannotCancelNotNewDeliveryException($"Order {order.Number} is not new");
            if (cancelCause.IsDeleted)
                throw new CannotUseInactiveEntityException($"Cancel cause {cancelCause.Name} is inactive");
            hostOrder.Status = OrderStatus.Cancelled;
            hostOrder.CancelCause = cancelCause;
            hostOrder.CancelComment = comment;
            Publish(hostOrder, EntityEventType.Update);
        }

        public IProduct GetProductById(Guid id) =>
            Products.FirstOrDefault(p => p.Id == id) ?? throw new ConstraintViolationException($"Product {id} not found");

        public void AddProductToStopList(IProduct product, ICredentials credentials) => StopList.Add(product);

        public ICredentials GetCredentials() => this;

        public IDisposable AddButtonToPluginsMenu(string caption, Action<IViewManager> callback)
        {
            MenuButtons.Add(caption, callback);
            return Disposable.Create(() => MenuButtons.Remove(caption));
        }

        private class EditSession : IEditSession
        {
            public List<Func<FrontHost, IDeliveryOrder>> Changes { get; } = new List<Func<FrontHost, IDeliveryOrder>>();

            public void ChangeDeliveryConfirmTime(DateTime? confirmTime, IDeliveryOrder order) =>
                Changes.Add(host =>
                {
                    var hostOrder = host.Find(order);
                    hostOrder.ConfirmTime = confirmTime;
                    return hostOrder;
                });

            public void DeletePrintedOrderItems(string comment, WriteoffOptions writeoffOptions, IDeliveryOrder order, IEnumerable<IOrderRootItem> items) =>
                Changes.Add(host =>
                {
                    var hostOrder = host.Find(order);
                    foreach (var item in hostOrder.Items.Cast<OrderItem>().Where(i => items.Any(d => d.Id == i.Id)))
                    {
                        if (item.PrintTime is null)
                            throw new ConstraintViolationException($"Item {item.Id} is not printed");
                        item.Deleted = true;
                    }
                    return hostOrder;
                });
        }
    }
}
