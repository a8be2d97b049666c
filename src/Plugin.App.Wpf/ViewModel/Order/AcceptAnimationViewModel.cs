/*
 * Card view model for the accept-animation step. It reuses the base card state and adds one
 * command that confirms the delivery order through the order service when run. Any error from that
 * command is logged instead of reaching the view.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Wpf.ViewModel.Order
{
    public class AcceptAnimationViewModel : BaseCardViewModel
    {
        [Reactive] public ReactiveCommand<Unit, Unit> CompletedCommand { get; set; }

        public AcceptAnimationViewModel(IOrderService orderService, EntityPluginViewEvent<IDeliveryOrder> viewEvent) :
            base(orderService, viewEvent)
        {
            CompletedCommand = ReactiveCommand.CreateFromObservable(OnCompleted)
               .DisposeWith(Disposable);

            // Subscribing to ThrownExceptions stops ReactiveUI from passing a failed confirmation
            // to its default exception handler. The exception is logged at Information level
            // instead.
            CompletedCommand?
               .ThrownExceptions
               .WhereNotNull()
               .Subscribe(ex => Serilog.Log.Information(ex, "[Error] executing this command [{0}] is finish failed: {1}",
                                  nameof(CompletedCommand), ex.Message));

            IObservable<Unit> OnCompleted() =>
                Observable.StartAsync(() =>
                {
                    OrderService.ConfirmOrder(DeliveryOrder.Id);
                    return Task.CompletedTask;
                });
        }

    }
}
