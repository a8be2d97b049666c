/*
 * View model of one delivery-order card. The constructor copies the card's OrderModel into
 * bindable properties and builds three commands: confirm, add transfer time and remove transfer
 * time. While the card is activated, a one-second timer on the supplied dispatcher recomputes the
 * remaining time and the status. TransferTime and UpdateTime always write OrderModel first and
 * then mirror it into the properties, so the model and the view stay equal.
 */
using System;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Threading;
using Plugin.App.Enums;
using Plugin.App.Extensions;
using Plugin.App.Helpers;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;

namespace Plugin.App.Wpf.ViewModel.Order
{
    public class OrderViewModel : BaseCardViewModel, IActivatableViewModel
    {
        private readonly ILogger _logger;
        private readonly PluginConfiguration _configuration;

        [Reactive] public DeliveryOrderStatus Status { get; set; }
        [Reactive] public decimal OrderSum { get; set; }
        [Reactive] public bool IsPaymentOrder { get; set; }
        [Reactive] public OrderServiceTypes DeliveryType { get; set; }
        [Reactive] public Uri DeliverySource { get; set; }
        [Reactive] public DateTime CreateTimeOrder { get; set; }
        [Reactive] public string DeliveryZone { get; set; }
        [Reactive] public string Comment { get; set; }
        [Reactive] public DateTime ExpectedDeliverTime { get; set; }
        [Reactive] public TimeSpan Duration { get; set; }
        [Reactive] public TimeSpan TimeTransfer { get; set; }
        [Reactive] public ObservableCollection<OrderDishDto> DishList { get; set; }
        [Reactive] public ReactiveCommand<Unit, Unit> ConfirmOrderCommand { get; set; }
        [Reactive] public ReactiveCommand<Unit, Unit> AddTimeTransferCommand { get; set; }
        [Reactive] public ReactiveCommand<Unit, Unit> RemoveTimeTransferCommand { get; set; }
        public ReactiveCommand<Unit, Unit> NavigateToCauseCancelCommand => NavigateToCauseList;
        public ViewModelActivator Activator { get; } = new ViewModelActivator();

        public OrderViewModel(ILogger logger, IOrderService orderService, ICauseService causeService,
            EntityPluginViewEvent<IDeliveryOrder> viewEvent, PluginConfiguration configuration, Dispatcher dispatcher) :
            base(orderService, viewEvent)
        {
            _logger = logger;
            _configuration = configuration;

            // Copied once here. After this, values flow from OrderModel to these properties only
            // through TransferTime and UpdateTime.
            Status = OrderModel.Status;
            OrderSum = OrderModel.OrderSum;
            IsPaymentOrder = OrderModel.IsPaymentOrder;
            DeliveryType = OrderModel.DeliveryType;
            DeliverySource = OrderModel.DeliverySource;
            CreateTimeOrder = OrderModel.CreateTimeOrder;
            DeliveryZone = OrderModel.DeliveryZone;
            Comment = OrderModel.Comment;
            ExpectedDeliverTime = OrderModel.ExpectedDeliverTime;
            Duration = OrderModel.Duration;
            TimeTransfer = OrderModel.TimeTransfer;
            DishList = OrderModel.DishList;

            // Пока карточка на экране: статус в панель статусов и часы на диспетчере
            this.WhenActivated(d =>
            {
                // Each activation reports the current status as an Update, so the card is counted
                // even before its status changes.
                OrderModel.OrderId.ChangeOrderStatus(OrderListEventType.Update, Status);
                // The timer ticks on the given dispatcher, so UpdateTime sets the bound properties
                // on that UI thread. DisposeWith(d) stops it on deactivation, and the next
                // activation starts a new one.
                Observable.Interval(TimeSpan.FromSeconds(1), new DispatcherScheduler(dispatcher))
                    .Subscribe(_ => UpdateTime())
                    .DisposeWith(d);
            });

            // Confirming only navigates to the ConfirmCard state and passes the card's cancel
            // cause and height along.
            ConfirmOrderCommand = ReactiveCommand.Create(
                    () => DeliveryOrder.NavigateOrderView(OrderViewState.ConfirmCard, DeliveryCancelCause, Height))
               .DisposeWith(Disposable);

            // Example: with step 10 and transfer 0, one press makes the transfer 10 minutes and
            // moves the expected delivery 10 minutes later.
            AddTimeTransferCommand = ReactiveCommand.Create(() => TransferTime(OrderModel.StepTimeTransfer))
               .DisposeWith(Disposable);

            // Enabled only while TimeTransfer is above zero. With step 10 and transfer 10, one
            // press brings it to 0 and disables the command.
            RemoveTimeTransferCommand = ReactiveCommand.Create(() => TransferTime(-OrderModel.StepTimeTransfer),
                    this.WhenAnyValue(x => x.TimeTransfer, transfer => transfer > TimeSpan.Zero))
               .DisposeWith(Disposable);
        }

        /// <summary>
        /// minutes may be negative. UpdateTime runs at once, so an overdue order moved later can go
        /// back to Pending or New without waiting for the next tick.
        /// </summary>
        private void TransferTime(int minutes)
        {
            OrderModel.TimeTransfer += minutes.Minutes();
            OrderModel.ExpectedDeliverTime += minutes.Minutes();
            TimeTransfer = OrderModel.TimeTransfer;
            ExpectedDeliverTime = OrderModel.ExpectedDeliverTime;
            UpdateTime();
        }

        /// <summary>
        /// Оставшееся время и статус по часам; новый статус - в панель статусов, ожидающий и просроченный - со звуком
        /// </summary>
        private void UpdateTime()
        {
            // Example: expected at 12:30 and now 12:10 gives 20 minutes. Past the expected time,
            // the duration turns negative.
            Duration = OrderModel.Duration = ExpectedDeliverTime - DateTime.Now;

            // GetStatus reads the model's CreateTimeOrder and ExpectedDeliverTime, and
            // ExpectedDeliverTime includes any transfer.
            var status = OrderModel.GetStatus(_configuration.MinutesToChangeStatus);
            // With no change there is no log, no event and no sound, so each sound plays once per
            // transition.
            if (status == Status)
                return;

            Status = OrderModel.Status = status;
            _logger?.Information("Order {Number} is {Status}", OrderNumber, status);
            OrderModel.OrderId.ChangeOrderStatus(OrderListEventType.Update, status);

            // A change to New is reported but plays no sound.
            if (status is DeliveryOrderStatus.Pending or DeliveryOrderStatus.Overdue)
                OrderService.SoundNotification(status == DeliveryOrderStatus.Pending ? SoundType.Pending : SoundType.Overdue);
        }
    }
}
