using DynamicData;
using DynamicData.Binding;

using LazyCache;
using LazyCache.Providers;

using Plugin.App.Enums;
using Plugin.App.Extensions;
using Plugin.App.Helpers;
using Plugin.App.Interfaces;
using Plugin.App.Mappers;
using Plugin.App.Models;
using Plugin.App.Wpf.Extension;
using Plugin.App.Wpf.ViewModel.Notification;
using Plugin.App.Wpf.ViewModel.Order;
using Plugin.Sdk.Services;

using ReactiveUI;
using ReactiveUI.Fody.Helpers;

using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

using Serilog;

using Splat;

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Plugin.App.Wpf.ViewModel.Widget
{
	public class WidgetViewModel : ReactiveUI.ReactiveObject, ReactiveUI.IRoutableViewModel, ReactiveUI.IScreen
	{
		private readonly CompositeDisposable _disposable;
		private readonly IOperationService _operationService;
		private readonly ICauseService _causeService;
		private PluginConfiguration _configuration;
		private readonly IOrderService _orderService;
		private readonly INotificationService _notificationService;
		private readonly ILogger _logger;
		private readonly Dispatcher _dispatcher;

		// ============================ Конструктор ============================
		public WidgetViewModel(ILogger logger, IOperationService operationService, IOrderService orderService,
							   ICauseService causeService, INotificationService notificationService,
			RemoteConfigurationService<PluginConfiguration> configurationService)
		{
			OrderList = new ObservableCollectionExtended<OrderDto>();

			Router = new();
			_dispatcher = Dispatcher.CurrentDispatcher;

			_disposable = new CompositeDisposable();

			_notificationService = notificationService;
			_logger = logger;
			_orderService = orderService;
			_operationService = operationService;
			_causeService = causeService;
			_configuration = configurationService.Get();

			// подписка на обновление конфигурации
			configurationService.Changed
								.WhereNotNull()
								.Throttle(500.Milliseconds())
								.Subscribe(x => _configuration = x)
								.DisposeWith(_disposable);

			_viewHandlers = new Dictionary<OrderViewState, ChangeViewHandler>
			{
				{ OrderViewState.Information, NavigateToInformationView },
				{ OrderViewState.Order, NavigateToOrderView },
				{ OrderViewState.CauseComment, NavigateToCauseCommentView },
				{ OrderViewState.CauseList, NavigateToCauseListView },
				{ OrderViewState.NoDishCause, NavigateToCauseNoDishView },
				{ OrderViewState.CancelCard, NavigateToCancelCard },
				{ OrderViewState.ConfirmCard, NavigateToConfirmCard }
			};

			ViewHost = Locator.Current.GetService<StatusPanelViewModel>();
			NotificationHost = Locator.Current.GetService<NotificationManagerViewModel>();

			RxWindowHelper.WidgetOpenStatus
									.WhereNotNull()
									.Subscribe(value => WidgetIsVisibility = value)
									.DisposeWith(_disposable);

			_orderService.OrderListConnect()
						 .Distinct()
						 .Sort(SortExpressionComparer<IDeliveryOrder>.Ascending(t => t.Duration), SortOptimisations.ComparesImmutableValuesOnly)
						 .ObserveOnDispatcher()          // переход на UI-поток
						 .ForEachChange(ChangeDeliveryOrderHandler)
						 .DisposeMany()
						 .Subscribe()
						 .DisposeWith(_disposable);

			PanelButtonCommand = ReactiveUI.ReactiveCommand.CreateFromObservable(
					() => Observable.StartAsync(() =>
									{
										WidgetIsVisibility = !WidgetIsVisibility;
										return Task.CompletedTask;
									}))
												.DisposeWith(_disposable);

			this.WhenAnyValue(x => x.OrderList.Count)
				.BindTo(this, x => x.CountOrder)
				.DisposeWith(_disposable);


			RxPluginEventHelper.StatusToWidgetButton
							   .Subscribe(s =>
							   {
								   _dispatcher?.Invoke(() => OrdersStatus = s);
							   })
							   .DisposeWith(_disposable);

			// подписка на события навигации
			RxPluginEventHelper.ChangeOrderView
							   .Subscribe(ChangedView)
							   .DisposeWith(_disposable);
		}
		// ============================ Конструктор ============================

		#region public properties (ReactiveUi)

		/// <summary>
		/// Список заказов 
		/// </summary>
		[Reactive]
		public ObservableCollectionExtended<OrderDto> OrderList { get; set; }

		[Reactive]
		public object ViewHost { get; set; }

		[Reactive]
		public object NotificationHost { get; set; }

		[Reactive]
		public bool WidgetIsVisibility { get; set; }

		[Reactive]
		public int CountOrder { get; set; }

		/// <summary>
		/// Комманда открытия/закрытия окна заказов доставки
		/// </summary>
		[Reactive]
		public ReactiveCommand<Unit, Unit> PanelButtonCommand { get; set; }

		/// <summary>
		/// Статус заказов доставки
		/// </summary>
		[Reactive]
		public DeliveryOrderStatus OrdersStatus { get; set; }

		#endregion

		#region ChangeDeliveryOrderHandler

		private void ChangeDeliveryOrderHandler(Change<IDeliveryOrder, Guid> changedValue)
		{
			switch (changedValue.Reason)
			{
				case ChangeReason.Add when OrderList.Any(entity => entity.OrderId == changedValue.Current.Id) is false:
					{
						// Добавление заказа в лист
						this.OrderList.Add(new OrderDto
						{
							Order = changedValue.Current,
							OrderId = changedValue.Current.Id,
							State = OrderViewState.Order,
							OrderVM = new OrderViewModel(_logger, _orderService, _causeService, new EntityPluginViewEvent<IDeliveryOrder>(changedValue.Current, OrderViewState.Order, null, 0d), _configuration, _dispatcher)
						});

						// с отправкой на печать
						changedValue.Current.PrintDetailOrder(_configuration.IsDebug, _logger);
					}
					break;


				case ChangeReason.Remove:
					var item = OrderList.FirstOrDefault(q => q.OrderId == changedValue.Key);

					if (item?.OrderVM is BaseCardViewModel orderVm) orderVm.Dispose();

					// Удаление заказа из списка
					if (item != null) this.OrderList.Remove(item);
					break;
			}
		}

		#endregion

		/// <summary>
		/// Найти в листе OrderViewModel по ключу
		/// </summary>
		/// <param name="id">ID заказа</param>
		private OrderDto GetOrderFromList(Guid id) => OrderList.FirstOrDefault(entity => entity.OrderId.Equals(id)) ??
																 throw new NullReferenceException($"Not found order with id: [{id}] from orders list");

		#region Обработчик View

		private delegate void ChangeViewHandler(EntityPluginViewEvent<IDeliveryOrder> viewEvent);

		private readonly Dictionary<OrderViewState, ChangeViewHandler> _viewHandlers;

		private void NavigateToConfirmCard(EntityPluginViewEvent<IDeliveryOrder> viewEvent)
		{
			_dispatcher?.Invoke(() =>
			{
				try
				{
					var order = GetOrderFromList(viewEvent.Entity.Id);

					if (order.State is OrderViewState.ConfirmCard or OrderViewState.CancelCard) return;

					OrderList.Replace(order, new OrderDto
					{
						State = OrderViewState.ConfirmCard,
						Order = order.Order,
						OrderId = order.OrderId,
						OrderVM = new AcceptAnimationViewModel(_orderService, viewEvent)
					});
				}
				catch (Exception e)
				{
					_logger?.Error(e, e.Message);
				}
			});
		}

		private void NavigateToCancelCard(EntityPluginViewEvent<IDeliveryOrder> viewEvent)
		{
			_dispatcher?.Invoke(() =>
			{
				try
				{
					var item = OrderList.FirstOrDefault(q => q.OrderId == viewEvent.Entity.Id) ??
							   throw new NullReferenceException($"Not found order {viewEvent.Entity.Number} from orders list");

					if (item.State is OrderViewState.ConfirmCard or OrderViewState.CancelCard) return;

					OrderList.Replace(item, new OrderDto
					{
						State = OrderViewState.CancelCard,
						Order = item.Order,
						OrderId = item.OrderId,
						OrderVM = new CancelAnimationViewModel(_orderService, viewEvent)
					});
				}
				catch (Exception ex)
				{
					_logger?.Error(ex, ex.Message);
				}
			});
		}
		
		private void NavigateToCauseNoDishView(EntityPluginViewEvent<IDeliveryOrder> viewEvent)
		{
			_dispatcher?.Invoke(() =>
			{
				try
				{
					var item = OrderList.FirstOrDefault(q => q.OrderId == viewEvent.Entity.Id) ??
							   throw new NullReferenceException($"Not found order {viewEvent.Entity.Number} from orders list");

					if (item.State is OrderViewState.ConfirmCard or OrderViewState.CancelCard) return;

					OrderList.Replace(item, new OrderDto
					{
						State = OrderViewState.NoDishCause,
						Order = item.Order,
						OrderId = item.OrderId,
						OrderVM = new CauseNoDishViewModel(_orderService, viewEvent)
					});
				}
				catch (NullReferenceException)
				{
					_logger?.Error("[D] Changed Order is accept. order busy");
				}
				catch (Exception ex)
				{
					_logger?.Error(ex, ex.Message);
				}
			});
		}

		/// <summary>
		/// Обработка перехода на окно причины отмени
		/// 
		/// Просто открывает окно причины отмены
		/// </summary>
		/// <param name="viewEvent">Содержит заказ, статуст и т.д</param>
		private void NavigateToCauseListView(EntityPluginViewEvent<IDeliveryOrder> viewEvent)
		{
			_dispatcher?.Invoke(() =>
			{
				try
				{
					var listState = OrderList.Where(q => q.State != OrderViewState.Order).ToImmutableList();

					// Закрываем все справочники
					foreach (var order in listState)
					{
						NavigateToOrderView(new EntityPluginViewEvent<IDeliveryOrder>(order.Order, OrderViewState.Order, null, viewEvent.Height));
					}

					// Меняем вью заказа на окно с причинами
					var orderItem = OrderList.FirstOrDefault(q => q.OrderId == viewEvent.Entity.Id) ??
									throw new NullReferenceException($"Not found order {viewEvent.Entity.Number} from orders list");

					if (orderItem.State is OrderViewState.ConfirmCard or OrderViewState.CancelCard) return;

					OrderList.Replace(orderItem, new OrderDto
					{
						State = OrderViewState.CauseList,
						Order = orderItem.Order,
						OrderId = orderItem.OrderId,
						OrderVM = new CauseCancelViewModel(_orderService, _causeService, viewEvent)
					});
				}
				catch (Exception e)
				{
					_logger?.Error(e, e.Message);
				}
			});
		}

		/// <summary>
		/// Обработка перехода на окно коментариев отмены
		/// 
		/// Просто открывает окно коментариев
		/// </summary>
		/// <param name="viewEvent">Содержит заказ, статуст и т.д</param>
		private void NavigateToCauseCommentView(EntityPluginViewEvent<IDeliveryOrder> viewEvent)
		{
			_dispatcher?.Invoke(() =>
			{
				try
				{
					var item = OrderList.FirstOrDefault(q => q.OrderId == viewEvent.Entity.Id) ??
							   throw new NullReferenceException($"Not found order {viewEvent.Entity.Number} from orders list");

					if (item.State is OrderViewState.ConfirmCard or OrderViewState.CancelCard) return;

					OrderList.Replace(item, new OrderDto
					{
						State = OrderViewState.CauseComment,
						Order = item.Order,
						OrderId = item.OrderId,
						OrderVM = new CauseCommentViewModel(_orderService, viewEvent)
					});
				}
				catch (Exception e)
				{
					_logger?.Error(e, e.Message);
				}
			});
		}

		/// <summary>
		/// Обработка перехода на основное окно заказа
		/// </summary>
		/// <param name="viewEvent">Содержит заказ, статуст и т.д</param>
		private void NavigateToOrderView(EntityPluginViewEvent<IDeliveryOrder> viewEvent)
		{
			_dispatcher?.Invoke(() =>
			{
				try
				{
					var item = OrderList.FirstOrDefault(q => q.OrderId == viewEvent.Entity.Id) ??
							   throw new NullReferenceException($"Not found order {viewEvent.Entity.Number} from orders list");

					if (item.State is OrderViewState.ConfirmCard or OrderViewState.CancelCard) return;

					OrderList.Replace(item, new OrderDto
					{
						State = OrderViewState.Order,
						Order = item.Order,
						OrderId = item.OrderId,
						OrderVM = new OrderViewModel(_logger, _orderService, _causeService, viewEvent, _configuration, _dispatcher)
					});
				}
				catch (Exception e)
				{
					_logger?.Error(e, e.Message);
				}
			});
		}

		/// <summary>
		/// Обработка перехода на инфо окно (окно сопроводительной информации)
		/// </summary>
		/// <param name="viewEvent">Содержит заказ, статуст и т.д</param>
		private void NavigateToInformationView(EntityPluginViewEvent<IDeliveryOrder> viewEvent)
		{
			_dispatcher?.Invoke(() =>
			{
				try
				{
					var order = OrderList.FirstOrDefault(q => q.OrderId == viewEvent.Entity.Id) ??
								throw new NullReferenceException($"Not found order {viewEvent.Entity.Number} from orders list");

					if (order.State is OrderViewState.ConfirmCard or OrderViewState.CancelCard) return;

					OrderList.Replace(order,
									  new OrderDto
									  {
										  State = OrderViewState.Information,
										  Order = order.Order,
										  OrderId = order.OrderId,
										  OrderVM = new DocumentationLinkViewModel(_orderService, viewEvent)
									  });
				}
				catch (Exception e)
				{
					_logger?.Error(e, e.Message);
				}
			});
		}

		/// <summary>
		/// Смена окна при изменений статуса
		/// </summary>
		/// <param name="viewEvent">Содержит заказ, статуст и т.д</param>
		private void ChangedView(EntityPluginViewEvent<IDeliveryOrder> viewEvent)
		{
			_logger.Information("Navigate => {@0}",
								new
								{
									viewEvent.Entity.Number,
									viewEvent.Entity.Id,
									viewEvent.CancelCause,
									viewEvent.Comment,
									viewEvent.State
								});

			if (_viewHandlers.ContainsKey(viewEvent.State))
				_viewHandlers[viewEvent.State](viewEvent);
		}

		#endregion

		#region IRoutableViewModel impl

		public string UrlPathSegment => "WidgetViewModel";
		public IScreen HostScreen { get; }
		public RoutingState Router { get; }

		#endregion
	}
}
