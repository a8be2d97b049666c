/*
 * Card view model for the cancel-animation step. Its single command cancels the delivery order
 * through the order service, using the cause id and the comment carried in the view event.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Wpf.ViewModel.Order
{
    public class CancelAnimationViewModel : BaseCardViewModel
    {
        [Reactive] public ReactiveCommand<Unit, Unit> CompletedCommand { get; set; }

        public CancelAnimationViewModel(IOrderService orderService, EntityPluginViewEvent<IDeliveryOrder> viewEvent) :
            base(orderService, viewEvent)
        {
            CompletedCommand = ReactiveCommand.CreateFromObservable(OnCompleted)
               .DisposeWith(Disposable);
            // The return only ends the constructor's statements. The local function below stays
            // reachable through the command created above.
            return;

            IObservable<Unit> OnCompleted() =>
                Observable.StartAsync(async () =>
                {
                    OrderService.CancelOrder(
                        viewEvent.CancelCause.Id,
                        DeliveryOrder.Id,
                        viewEvent.Comment);
                });
        }
    }
}
