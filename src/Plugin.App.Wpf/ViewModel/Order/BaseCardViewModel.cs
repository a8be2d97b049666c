/*
 * Shared base for the order card view models. The constructor copies the delivery order, its
 * OrderModel, the cancel cause, the height and the order number from the view event, builds a
 * routing path segment, and creates two navigation commands. Both commands pass the same order,
 * cause and height to RxPluginEventHelper, each with a different target view state. Commands are
 * collected in the protected CompositeDisposable. Dispose announces the order's removal and then
 * releases them.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Plugin.App.Enums;
using Plugin.App.Helpers;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Wpf.ViewModel.Order
{
    public class BaseCardViewModel : ReactiveObject, IRoutableViewModel, IDisposable
    {
        /// <summary>
        /// Derived view models register their own commands here too, so a single Dispose releases
        /// all of them.
        /// </summary>
        protected readonly CompositeDisposable Disposable = new CompositeDisposable();
        protected readonly IDeliveryOrder DeliveryOrder;
        protected readonly OrderModel OrderModel;
        protected readonly DeliveryCancelCauseDto DeliveryCancelCause;
        protected readonly IOrderService OrderService;
        [Reactive] public double Height { get; set; }
        [Reactive] public int OrderNumber { get; set; }
        [Reactive] public ReactiveCommand<Unit, Unit> NavigateToOrder { get; set; }
        [Reactive] public ReactiveCommand<Unit, Unit> NavigateToCauseList { get; set; }

        public BaseCardViewModel(IOrderService orderService, EntityPluginViewEvent<IDeliveryOrder> viewEvent)
        {
            DeliveryOrder = viewEvent.Entity;
            OrderModel = orderService.GetOrderModel(viewEvent.Entity.Id);
            // The segment joins the view state's string form and the order id, as in
            // "CauseList/{id}". Each state of each order's card therefore gets its own routing
            // path.
            UrlPathSegment = $"{viewEvent.State}/{viewEvent.Entity.Id}";
            Height = viewEvent.Height;
            OrderNumber = viewEvent.Entity.Number;
            DeliveryCancelCause = viewEvent.CancelCause;
            OrderService = orderService;

            NavigateToOrder = ReactiveCommand.CreateFromObservable(OrderNavigation)
               .DisposeWith(Disposable);

            NavigateToCauseList = ReactiveCommand.CreateFromObservable(CauseListNavigation)
               .DisposeWith(Disposable);


            // These local functions read Height and the other fields when the command runs, not
            // when it is created, so a later change to Height is passed on.
            IObservable<Unit> OrderNavigation() =>
                Observable.StartAsync(() =>
                {
                    RxPluginEventHelper.NavigateOrderView(DeliveryOrder,
                        OrderViewState.Order,
                        DeliveryCancelCause,
                        Height);
                    return System.Threading.Tasks.Task.CompletedTask;
                });

            IObservable<Unit> CauseListNavigation() =>
                Observable.StartAsync(() =>
                {
                    RxPluginEventHelper.NavigateOrderView(DeliveryOrder,
                        OrderViewState.CauseList,
                        DeliveryCancelCause,
                        Height);
                    return System.Threading.Tasks.Task.CompletedTask;
                });
        }


        public string UrlPathSegment { get; }

        public IScreen HostScreen { get; }

        public void Dispose()
        {
            // Publishes a Remove change for this order with status New before the commands are
            // released.
            RxPluginEventHelper.ChangeOrderStatus(DeliveryOrder.Id, OrderListEventType.Remove, DeliveryOrderStatus.New);
            Disposable?.Dispose();
        }
    }
}
