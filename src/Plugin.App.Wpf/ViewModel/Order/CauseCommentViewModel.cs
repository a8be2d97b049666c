/*
 * Lets the user type a free-text comment for the chosen cancel cause, then moves the card to the
 * cancel step with that comment. InputComment opens the on-screen keyboard through the SDK dialog
 * service. CancelOrder supplies a default comment when none was typed.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Windows;
using Plugin.App.Enums;
using Plugin.App.Helpers;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Resto.Front.Api.Data.Orders;
using Splat;

namespace Plugin.App.Wpf.ViewModel.Order
{
    public class CauseCommentViewModel : BaseCardViewModel
    {
        [Reactive] public ReactiveCommand<Unit, Unit> CancelOrderCommand { get; set; }
        [Reactive] public string CauseComment { get; set; }

        public CauseCommentViewModel(IOrderService orderService, EntityPluginViewEvent<IDeliveryOrder> viewEvent) :
            base(orderService, viewEvent)
        {
            CauseComment = string.Empty;
            Height = viewEvent.Height;


            CancelOrderCommand = ReactiveCommand.CreateFromObservable(CancelOrder)
               .DisposeWith(Disposable);
        }

        public void InputComment()
        {
            // The widget is reported closed while the keyboard is shown. Dispatcher.Invoke blocks
            // until the dialog returns, so the reopen notice always follows the input.
            RxWindowHelper.WidgetOpenStatus.OnNext(false);
            Application.Current.Dispatcher.Invoke(() =>
            {
                var dialogService = Locator.Current.GetService<Plugin.Sdk.Wpf.Interfaces.IDialogService>();
                CauseComment = dialogService.ShowKeyboard("", CauseComment);
            });
            RxWindowHelper.WidgetOpenStatus.OnNext(true);
        }

        private IObservable<Unit> CancelOrder() =>
            Observable.StartAsync(() =>
            {
                // Blank or whitespace-only input is replaced by generated text built from the
                // order number and the cause name. The result is written back to CauseComment
                // before navigating.
                CauseComment = !string.IsNullOrWhiteSpace(CauseComment)
                    ? CauseComment
                    : $"Cancel order {OrderModel.OrderNumber} with cause {DeliveryCancelCause.Name}";

                RxPluginEventHelper.NavigateOrderView(DeliveryOrder, 
                    OrderViewState.CancelCard, 
                    DeliveryCancelCause,
                    Height, 
                    CauseComment);
                return System.Threading.Tasks.Task.CompletedTask;
            });
    }
}
