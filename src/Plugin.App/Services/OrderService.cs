/*
 * Keeps a live, Id-keyed cache of delivery orders whose status is New or Active and which still
 * have at least one New or Ready item, and performs confirm, cancel and stop-list actions on them.
 * The constructor wires two triggers: a non-null remote configuration change restarts the service,
 * and the order-view flag from RxPluginEventHelper starts or stops it whenever that flag actually
 * changes. Start fills the cache and, only while the flag is on, subscribes to delivery-order
 * notifications that add, remove and log orders. Stop undoes all of that and empties the cache.
 * Confirm and cancel act only when the flag is on; otherwise they open the order's information
 * view.
 */
using LazyCache;
using Plugin.App.Enums;
using Plugin.App.Extensions;
using global::Resto.Front.Api;
using global::Resto.Front.Api.Attributes.JetBrains;
using global::Resto.Front.Api.Data.Brd;
using global::Resto.Front.Api.Data.Assortment;
using global::Resto.Front.Api.Data.Common;
using global::Resto.Front.Api.Data.Kitchen;
using global::Resto.Front.Api.Data.Orders;
using global::Resto.Front.Api.Data.Security;
using global::Resto.Front.Api.Exceptions;
using global::Resto.Front.Api.UI;
using Plugin.App.Helpers;
using Plugin.App.Models;
using Plugin.Sdk.Services;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using Plugin.App.Wpf.Extension;
using Plugin.App.Wpf.Resources.Localization;
using ReactiveUI;
using Plugin.App.Interfaces;

namespace Plugin.App.Services
{
    public class OrderService : IOrderService, IDisposable
	{
        /// <summary>
        /// Guards Start so the notification subscriptions and the list-change logger are created
        /// once per Start/Stop cycle.
        /// </summary>
        private bool ServiceIsStarted { get; set; }
        private readonly CompositeDisposable _disposable = new();
        private readonly ILogger _logger;
		private readonly IOperationService _operationService;
        private readonly Resto.Front.Api.INotificationService _notificationService;
        private readonly Plugin.App.Interfaces.INotificationService _notificationPluginService;
		private readonly ICredentials _credentials;
		private PluginConfiguration _configuration;
        /// <summary>
        /// Mirrors the last value from ViewIsOrderChanged; gates Start, ConfirmOrder, CancelOrder
        /// and GetOrderModel, and is never reset by Stop.
        /// </summary>
        private bool _navigateToOrderChanged = false;
		/// <summary>
		/// Keyed by order Id, so AddOrUpdate replaces an existing entry rather than duplicating it.
		/// </summary>
		private SourceCache<IDeliveryOrder, Guid> _orderList { get; } = new SourceCache<IDeliveryOrder, Guid>(order => order.Id);
		/// <summary>
		/// Order statuses an order must have to be cached; used both when loading and when deciding
		/// removal on change events.
		/// </summary>
		private readonly List<OrderStatus> _orderStatus = new()
		{
			OrderStatus.New,
			OrderStatus.Active
		};
		/// <summary>
		/// An order is cached only if at least one of its items has one of these statuses.
		/// </summary>
		private readonly List<OrderItemStatus> _itemStatus = new()
		{
			OrderItemStatus.New,
			OrderItemStatus.Ready
		};
        /// <summary>
        /// Each of these is set in Start and disposed and nulled in Stop, so a later Start creates
        /// them again.
        /// </summary>
        private IDisposable? _subscrubeNewOrder;
        private IDisposable? _subscrubeDeleteOrder;
        private IDisposable? _subscrubeChangeOrder;
        private IDisposable? _subscrubeOrderListLog;
		public OrderService(ILogger logger,
            IAppCache cache,
            ICredentials credentials,
            IOperationService operationService,
            Resto.Front.Api.INotificationService notificationService,
            Plugin.App.Interfaces.INotificationService notificationPluginService,
			RemoteConfigurationService<PluginConfiguration> configurationService)
		{
            _logger = logger;
            _operationService = operationService;
			_notificationPluginService = notificationPluginService;
            _notificationService = notificationService;
        
			_credentials = credentials;
			_configuration = configurationService.Get();

			// An empty subscription held until Dispose, keeping one connection to the cache open
			// for the service's lifetime.
			this
                ._orderList.Connect()
                .Subscribe()
                .DisposeWith(_disposable);


			configurationService
				.Changed
                .Where(q => q is not null)
				.Subscribe(conf =>
				{
					_configuration = conf;
                    
                    // Restart clears the cache and reloads it under the new configuration; the
                    // subscriptions are recreated only if the view flag is on.
                    Restart();
				})
				.DisposeWith(_disposable);

            RxPluginEventHelper.ViewIsOrderChanged.Subscribe(x =>
            {
                // Repeated values are ignored, so Start or Stop runs only on a real transition of
                // the flag.
                if (x != _navigateToOrderChanged)
                {
                    _navigateToOrderChanged = x;
                    if (x)
                    {
                        Start();
                        
                    }
                    else
                    {
                        Stop();
                        
                    }
                }
            })
            .DisposeWith(_disposable);
		}
        public IObservable<IChangeSet<IDeliveryOrder, Guid>> OrderListConnect() => _orderList.Connect();
		private void Restart()
        {
            Stop();
            Start();
        }
		/// <summary>
		/// Always called from Start with no argument, so value is null and the cache is filled; a
		/// non-null value would skip loading and only log and return the flag.
		/// </summary>
		private bool Initialize(int? value = null)
		{
			var operationOrderList = _operationService
                .GetDeliveryOrders()
                .Where(q => _orderStatus.Contains(q.Status) && q.Items.Any(i => _itemStatus.Contains(i.Status)))
                .ToHashSet();

			if (value is null)
			{
				// Because value is null here, value ?? 2 yields 2: with the flag off at most two
				// matching orders are cached, with it on all of them are.
				var orderList = _navigateToOrderChanged ? operationOrderList : operationOrderList.Take(value ?? 2).ToHashSet();
                _orderList.AddOrUpdate(orderList);

				_logger?.Information("Initialize {0} delivery orders",
					_orderList.Count);
            }
            _logger?.Information($"[D] Navigate to OrderChangedView. Order number - {_orderList.Count}");
			// Start relies on this return value: with the flag off, orders are loaded but no
			// subscriptions are made.
			return _navigateToOrderChanged;
        }

		public void Start()
		{
			// Initialize runs on every call, even when already started, so orders are re-read into
			// the cache each time; subscriptions are added only on the first call after Stop.
			if (Initialize() && ServiceIsStarted is false)
            {
                _subscrubeNewOrder ??= _notificationService
				.DeliveryOrderChanged
				.Where(eventArgs => eventArgs.EventType.Equals(EntityEventType.Insert) &&
				                    _orderStatus.Contains(eventArgs.Entity.Status))
				.Delay(500.Milliseconds())
				.Subscribe(eventArgs =>
				{
					// The order is re-read by Id after the 500 ms delay instead of taking the
					// event's entity, and every accepted insert plays the New sound.
					_orderList.AddOrUpdate(_operationService.GetDeliveryOrderById(eventArgs.Entity.Id));
					_notificationPluginService.SoundNotification(SoundType.New);
				});
            _logger?.Information("Subscribe {0}", nameof(_subscrubeNewOrder));
            // Fires on any change event, not only updates, when the order has left the New/Active
            // statuses or no longer has a New or Ready item; RemoveKey on an absent Id does
            // nothing.
            _subscrubeDeleteOrder ??= _notificationService
				.DeliveryOrderChanged
				.Where(eventArgs => _orderStatus.Contains(eventArgs.Entity.Status) is false
                || eventArgs.Entity.Items.Any(i => _itemStatus.Contains(i.Status)) is false)
				.Delay(500.Milliseconds())
				.Subscribe(eventArgs =>
				{
					_orderList.RemoveKey(eventArgs.Entity.Id);
				});
            _logger?.Information("Subscribe {0}", nameof(_subscrubeDeleteOrder));
            // Logs every non-null delivery-order change, whether or not the order is in the cache.
            _subscrubeChangeOrder ??= _notificationService
                .DeliveryOrderChanged
                .WhereNotNull()
                .Delay(500.Milliseconds())
                .Subscribe(PrintChangeOrderToLog);

            // Logs each cache change with its reason, number, Id and status; disposed in Stop.
            _subscrubeOrderListLog = _orderList.Connect().ForEachChange(@event => 
                _logger?.Information("Change order list:\r\n{@0}", 
                    (@event.Reason, @event.Current.Number, @event.Current.Id, @event.Current.Status)))
                .Subscribe();

            ServiceIsStarted = true;
			}
		}

        private void PrintChangeOrderToLog(EntityChangedEventArgs<IDeliveryOrder> eventArgs) => 
            _logger?.Information("Order change:\r\n{@0}",
                (eventArgs.Entity.CancelCause,
                    eventArgs.Entity.Comment,
                    eventArgs.Entity.Items.Select(s => (s.Id, s.Status, s.PrintTime)).ToArray(),
                    eventArgs.Entity.Number,
                    eventArgs.Entity.Status,
                    eventArgs.Entity.Id,
                    payments: eventArgs.Entity.Payments.Select(s => (s.Status, s.Type.Kind, s.Type.Name))));

        /// <summary>
        /// Safe to call repeatedly: every subscription is null-checked, and the cache is cleared so
        /// the widget sees all orders removed.
        /// </summary>
        public void Stop()
        {
            _subscrubeDeleteOrder?.Dispose();
            _subscrubeDeleteOrder = null;
            _subscrubeNewOrder?.Dispose();
            _subscrubeNewOrder = null;
            _subscrubeChangeOrder?.Dispose();
            _subscrubeChangeOrder = null;
            _subscrubeOrderListLog?.Dispose();
            _subscrubeOrderListLog = null;
            _orderList?.Clear();
            ServiceIsStarted = false;
        }

        /// <summary>
        /// A missing Id throws before the try block, so that exception reaches the caller instead
        /// of becoming a notification.
        /// </summary>
        public void ConfirmOrder(Guid orderId)
		{
            var order = _orderList.Items.FirstOrDefault(q => q.Id.Equals(orderId))
                          ?? throw new ArgumentNullException(nameof(orderId), $"Could not find order [id: {orderId}] from widget list");
            
            if (!_navigateToOrderChanged)
            {
                RxPluginEventHelper.NavigateOrderView(order, state: OrderViewState.Information);
                _logger.Information($"[D] Not loading dish list");
                return;
            }

            try
			{
				// Works on a fresh order from the operations API, not on the cached snapshot used
				// for the lookup.
				var operationOrder = PluginContext.Operations.GetDeliveryOrderById(orderId) ??
				     throw new ArgumentNullException(string.Format("Could not find order #{0}", orderId));
				var editSession = PluginContext.Operations.CreateEditSession();
				// Setting the confirm time to now is what confirms the delivery, and it is
				// submitted before the cooking items are printed.
				editSession.ChangeDeliveryConfirmTime(DateTime.Now, operationOrder);

				PluginContext.Operations.SubmitChanges(editSession, _credentials);
                
				PluginContext.Operations.PrintOrderItems(operationOrder, operationOrder.GetOrderCookingItems(), _credentials);

                
				// Reached only if submit and print both succeed; on failure the order stays in the
				// cache and a warning notification names its number.
				_orderList.Remove(order);
				RxPluginEventHelper.ChangeOrderStatus(order.Id,
                    orderEventType: OrderListEventType.Remove,
                    orderStatus: DeliveryOrderStatus.New);
			}
			catch (Exception ex)
			{
				_logger?.Error(ex, "Failed while sending order to kitchen : {ExMessage}", ex.Message);
				_notificationPluginService.SendNotification("Failed",
					$"Error confirming order: {order.Number}, see plugin logs", default, NotificationLevel.Warning);
			}
		}
		/// <summary>
		/// Needs the order in the cache, the view flag on and at least one open cafe session; the
		/// cancellation itself runs in the background, so the method returns before it is done.
		/// </summary>
		public void CancelOrder(Guid cancelCauseId, Guid orderId, string comment)
		{
            var order = _orderList.Items.FirstOrDefault(q => q.Id.Equals(orderId))
                        ?? throw new ArgumentNullException(nameof(orderId), $"Could not find order [id: {orderId}] from widget list");
            
            if (!_navigateToOrderChanged)
            {
                RxPluginEventHelper.NavigateOrderView(order,state: OrderViewState.Information);
                _logger.Information($"[D] Not loading dish list");
                return;
            }
            // When every cafe session is closed the user gets an error message shown for two
            // minutes plus a plugin notification, and nothing is changed.
            if (PluginContext.Operations.IsAllCafeSessionsClosed())
            {
                var message = "Не удалось отменить заказ. Необходимо открыть кассовую смену";
                PluginContext.Operations.AddErrorMessage(message,"MiniCallCenter", 2.Minutes());
                _notificationPluginService.SendNotification("Error", message, DateTimeOffset.Now, NotificationLevel.Error);
                return;
            }
            
            // Every exception is handled inside the action, so failures never reach the caller.
            Observable.Start(() =>
			{
				try
				{
					var toCancelOrder = PluginContext.Operations.GetDeliveryOrderById(orderId) ??
					                    throw new ArgumentNullException(nameof(orderId),
						                    $"Failed to get order #{order.Number}");
					var cancelCause = PluginContext.Operations.GetDeliveryCancelCauseById(cancelCauseId) ??
					                  throw new ArgumentException($"Failed to get cancellation reason for order #{order.Number}",
						                  "cause");
                    
					// An empty or null comment becomes a fixed text, because it is passed to item
					// deletion, cancellation and the log.
					if (string.IsNullOrEmpty(comment))
                        comment = "unknown cause comment";

					//Удаление напечатанных блюд
					var orderRootItems = toCancelOrder
                        .Items
                        .Where(q => q.PrintTime != null && q.Deleted is false)
                        .ToList();
                    
					// Printed, non-deleted items have to be removed before cancelling, and they
					// are deleted without write-off.
					if (orderRootItems.Count > 0)
					{
						var editSession = PluginContext.Operations.CreateEditSession();
						// Uses the last active removal type with no write-off; if none exists,
						// Last throws and the general handler below reports it.
						var removalType = PluginContext.Operations
                            .GetActiveRemovalTypes()
                            .Last(rt => rt.WriteoffType.Equals(WriteoffType.NoWriteoff));
                        
						editSession.DeletePrintedOrderItems(comment, WriteoffOptions.WithoutWriteoff(removalType),
							toCancelOrder, orderRootItems);
						PluginContext.Operations.SubmitChanges(editSession, _credentials);
						// The order is read again so the payment loops see its state after the
						// item deletion.
						toCancelOrder = PluginContext.Operations.GetDeliveryOrderById(orderId);
					}

					//Возврат денег
					foreach (var payment in
					         toCancelOrder.Payments.Where(payment => payment.Status.Equals(PaymentStatus.Processed)))
					{
						// Processed payments are unprocessed first; afterwards externally
						// processed payments that are not processed are deleted.
						_operationService.UnprocessPayment(toCancelOrder, payment, _credentials);
					}

					//Возврат внешних платежей
					foreach (var payment in toCancelOrder.Payments.Where(payment =>
						         payment.IsProcessedExternally && payment.Status.Equals(PaymentStatus.NotProcessed)))
					{
						_operationService.DeleteExternalPaymentItem(payment, toCancelOrder, _credentials);
					}

					//Отмена заказа
					_operationService.CancelNewDelivery(toCancelOrder, cancelCause, comment, _credentials);
					// Removed from the cache and reported only after CancelNewDelivery succeeds.
					_orderList.Remove(order);
					RxPluginEventHelper.ChangeOrderStatus(order.Id,
						orderEventType: OrderListEventType.Remove,
						orderStatus: DeliveryOrderStatus.New);
                    _logger?.Information("order {OrderNumber} is cancel, cause: {Name}, detail: {CancelCauseComment}", order.Number, cancelCause.Name, comment);
				}
				catch (ConstraintViolationException e)
				{
					// This and the next handler only log; the order stays cached and the user gets
					// no notification.
					_logger?.Error(e,"Error canceling order {Order}", order.Number);
				}
				catch (CannotCancelNotNewDeliveryException e)
				{
					_logger?.Error(e,"Error canceling order {Order}", order.Number);
				}
				catch (CannotUseInactiveEntityException)
				{
					// An inactive entity sends the user back to the information view instead of
					// reporting an error.
					RxPluginEventHelper.NavigateOrderView(order, state: OrderViewState.Information);
				}
				catch (ArgumentNullException e)
				{
					// Catches a missing order; a missing cancel cause throws ArgumentException and
					// goes to the general handler instead.
					_logger?.Error(e.Message);
				}
				catch (Exception ex)
				{
					//Другие exceptions
					_notificationPluginService.SendNotification("Failed",
						$"Error canceling order: {order.Number}, see plugin logs", default, NotificationLevel.Warning);
					_logger?.Error(ex, "Error canceling order: {ExMessage}", ex.Message);
				}
            });
		}
		/// <summary>
		/// Each position has its own try block, so one failure is logged and notified without
		/// stopping the rest.
		/// </summary>
		public void AddStopList(List<OrderDishDto> positionToStopList)
        {
			foreach (var position in positionToStopList)
            {
                try
                {
					var product =  _operationService.GetProductById(position.ProductId);
					_operationService.AddProductToStopList(product, credentials: _credentials);
					
					_notificationPluginService
						.SendNotification(Notification.SuccessTitleAddedProductToStopList,
							string.Format(Notification.SuccessMessageAddedProductToStopList, position.NameDish),
                            default,
							NotificationLevel.Information);
                }
				catch (Exception e)
				{
					_logger?.Error(e, ExceptionMessage.AddProductToStopList,e.Message);
					_notificationPluginService
						.SendNotification(Notification.FailTitleAddedProductToStopList,
							string.Format(Notification.FailMessageAddedProductToStopList, position.NameDish),
                            default,
							NotificationLevel.Warning);
                }
            }
        }
		/// <summary>
		/// Throws InvalidOperationException when the flag is off, when the Id is not cached, or
		/// when the cast returns null; it never returns null.
		/// </summary>
		public OrderModel GetOrderModel(Guid orderId)
		{
			if (!_navigateToOrderChanged)
				throw new InvalidOperationException();

			var order = _orderList.Items.FirstOrDefault(q => q.Id.Equals(orderId));
			return (order is null
				? null
				: order.CastToOrderWidget(_configuration)) ?? throw new InvalidOperationException();
		}
		public void SoundNotification(SoundType type)
		{
			// New and Ready sounds are suppressed while the cache is empty; other sound types
			// always play.
			var isNotification = type is SoundType.New or SoundType.Ready;
			if (isNotification && _orderList.Count == 0)
				return;
			_notificationPluginService.SoundNotification(type);
		}
		public void Dispose()
		{
			// Stop comes first, because it drops the Start subscriptions that _disposable does not
			// hold, then the constructor's subscriptions are disposed.
			Stop();
            _disposable?.Dispose();
        }
	}
}
