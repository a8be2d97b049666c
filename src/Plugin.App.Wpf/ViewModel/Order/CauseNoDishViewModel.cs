/*
 * Handles the no-dish cancel cause. It shows the order's dishes, lets the user tick the missing
 * ones, and moves the card to the cancel step with a comment listing the ticked position ids. A
 * second command first puts the ticked dishes on the stop list. Both cancel commands share one
 * canExecute stream, so they stay disabled until at least one dish is ticked.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using Newtonsoft.Json;
using Plugin.App.Wpf.Resources.Localization;
using Plugin.App.Enums;
using Plugin.App.Helpers;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Splat;
namespace Plugin.App.Wpf.ViewModel.Order
{
    using Widget = Plugin.App.Wpf.Resources.Localization.Widget;

    public class CauseNoDishViewModel : BaseCardViewModel
    {
        [Reactive] public ReactiveCommand<Unit, Unit> CancelOrderCommand { get; set; }
        [Reactive] public ReactiveCommand<Unit, Unit> CancelOrderWithStopListCommand { get; set; }
        [Reactive] public ObservableCollectionExtended<OrderDishDto> DishList { get; set; }
        [Reactive] public bool IsEnableStopListButton { get; set; }
        [Reactive] public ReactiveCommand<OrderDishDto, Unit> ClickEventCommand { get; set; }
        
        private readonly IObservable<bool> canExecute;
        
        public CauseNoDishViewModel(IOrderService orderService, EntityPluginViewEvent<IDeliveryOrder> viewEvent) :
            base(orderService, viewEvent)
        {
            DishList = new ObservableCollectionExtended<OrderDishDto>(OrderModel.DishList);
            // AutoRefreshOnObservable re-emits the collection whenever any item's IsCheckedDish
            // changes, not only when items are added or removed. The Any check is therefore
            // re-evaluated on every tick or untick, and it yields false when nothing is ticked.
            canExecute = DishList.ToObservableChangeSet()
               .AutoRefreshOnObservable(x => x.WhenAnyValue(item => item.IsCheckedDish))
               .ToCollection()
               .Select(x => x.Any(item => item.IsCheckedDish));

            var front = Locator.Current.GetService<IPluginIntegrationService>();
            // Support Front.Net 8.6.0
            IsEnableStopListButton = Version.Parse(front?.GetApplicationVersion()) >= Version.Parse("8.6.0.0");
            
            CancelOrderCommand = ReactiveCommand.CreateFromObservable(CancelOrder, canExecute)
               .DisposeWith(Disposable);

            CancelOrderWithStopListCommand = ReactiveCommand.CreateFromObservable(CancelOrderWithStopList, canExecute)
               .DisposeWith(Disposable);

            ClickEventCommand = ReactiveCommand.CreateFromObservable<OrderDishDto, Unit>(ClickEventHandler)
               .DisposeWith(Disposable);
        }

        /// <summary>
        /// The flag is toggled on the row from DishList that matches by PositionId, not on the
        /// passed object. This makes the change land on the instance the canExecute stream watches.
        /// </summary>
        private IObservable<Unit> ClickEventHandler(OrderDishDto selectedDish) =>
            Observable.StartAsync(() =>
            {
                var dishRow = DishList.FirstOrDefault(dish => dish.PositionId == selectedDish.PositionId);
                dishRow.IsCheckedDish = !dishRow.IsCheckedDish;
                return System.Threading.Tasks.Task.CompletedTask;
            });

        private IObservable<Unit> CancelOrderWithStopList() =>
            Observable.StartAsync(() =>
            {
                // Only ticked dishes are sent to the stop list, and this happens before navigating
                // to the cancel card.
                OrderService.AddStopList(DishList.Where(q => q.IsCheckedDish).ToList());
                
                RxPluginEventHelper.NavigateOrderView(
                    DeliveryOrder,
                    OrderViewState.CancelCard,
                    DeliveryCancelCause,
                    Height,
                    GetCauseComment());
                
                return System.Threading.Tasks.Task.CompletedTask;
            });

        private IObservable<Unit> CancelOrder() =>
            Observable.StartAsync(() =>
            {
                RxPluginEventHelper.NavigateOrderView(
                    DeliveryOrder,
                    OrderViewState.CancelCard,
                    DeliveryCancelCause,
                    Height,
                    GetCauseComment());

                return System.Threading.Tasks.Task.CompletedTask;
            });

        private string GetCauseComment()
        {
            // Builds JSON of the form {"dishIds":[...]} from the ticked position ids. For a
            // virtual cause the localized CauseNoDish text is put directly in front of the JSON.
            var dishList = DishList.Where(q => q.IsCheckedDish).Select(s => s.PositionId).ToArray();
            var result = JsonConvert.SerializeObject(new { dishIds = dishList });
            return DeliveryCancelCause.IsVirtual ? Widget.CauseNoDish + result : result;
        }
    }
}
