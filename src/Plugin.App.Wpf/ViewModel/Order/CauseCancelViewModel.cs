/*
 * Shows the cancel causes supplied by the cause service and lets the user pick one. Picking a
 * cause moves the card to the view state named by that cause and passes the chosen cause along.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using Plugin.App.Helpers;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Wpf.ViewModel.Order
{
    public class CauseCancelViewModel : BaseCardViewModel
    {
        [Reactive] public ObservableCollection<DeliveryCancelCauseDto> DeliveryCancelCauses { get; set; }
        [Reactive] public ReactiveCommand<DeliveryCancelCauseDto, Unit> NavigateToCauseCommand { get; set; }

        public CauseCancelViewModel(
            IOrderService orderService,
            ICauseService causeService,
            EntityPluginViewEvent<IDeliveryOrder> viewEvent) :
            base(orderService, viewEvent)
        {
            // The collection is created first so the view binds to this one instance. It is filled
            // at the end of the constructor from GetCancelCauseList.
            DeliveryCancelCauses = new ObservableCollection<DeliveryCancelCauseDto>();

            this.WhenAnyValue(x => x.OrderNumber)
               .Where(q => q != 0)
               .Subscribe(q => OrderNumber = q)
               .DisposeWith(Disposable);

            NavigateToCauseCommand = ReactiveCommand.CreateFromObservable<DeliveryCancelCauseDto, Unit>(NavigateToCause);

            DeliveryCancelCauses.AddRange(causeService.GetCancelCauseList());
        }

        /// <summary>
        /// Unlike the base commands, the target state comes from the chosen item's NavigateTo. The
        /// chosen item, not the cause from the view event, is passed on as the cancel cause, so the
        /// next card receives the user's selection.
        /// </summary>
        private IObservable<Unit> NavigateToCause(DeliveryCancelCauseDto deliveryCancelCauseDto) =>
            Observable.StartAsync(async () =>
            {
                RxPluginEventHelper.NavigateOrderView(DeliveryOrder, 
                    deliveryCancelCauseDto.NavigateTo, 
                    deliveryCancelCauseDto,
                    Height);
            });
    }
}
