/*
 * Displays one order card and wires its buttons to the view model's commands. On activation, view
 * model values are bound one way to the card's text, image and visibility targets. The private
 * converters turn times, sums, delivery types and payment flags into uppercase localized strings.
 * The card's rendered height is pushed back to the view model, so data flows both ways. All
 * subscriptions are disposed on deactivation.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Plugin.App.Wpf.Resources.Localization;
using Plugin.App.Wpf.ViewModel.Order;
using ReactiveUI;
using Resto.Front.Api.Data.Organization;

namespace Plugin.App.Wpf.View.Order
{
    using Widget = Plugin.App.Wpf.Resources.Localization.Widget;

    /// <summary>
    /// Логика взаимодействия для OrderView.xaml
    /// </summary>
    public partial class OrderView : UserControl, IViewFor<OrderViewModel>
    {
        public OrderView()
        {
            InitializeComponent();
            
            this.WhenActivated(d =>
            {
                // `DataContext` mirrors `ViewModel` so that any plain XAML bindings in
                // `OrderView.xaml` see the same object as these code bindings.
                this.WhenAnyValue(v => v.ViewModel)
                    .BindTo(this, v => v.DataContext)
                    .DisposeWith(d);

                this.OneWayBind(this.ViewModel,
                        vm => vm.Comment,
                        v => v.Comment.Text)
                    .DisposeWith(d);

                this.OneWayBind(this.ViewModel,
                        vm => vm.OrderNumber,
                        v => v.OrderNumber.Text)
                    .DisposeWith(d);

                this.OneWayBind(this.ViewModel,
                        vm => vm.ExpectedDeliverTime,
                        v => v.ExpectedDeliverTime.Text,
                        DateTimeToString)
                    .DisposeWith(d);

                // "C0" formats as currency with no decimal places in the current culture, for
                // example 1234.56 shows as "$1,235" under en-US.
                this.OneWayBind(this.ViewModel,
                        vm => vm.OrderSum,
                        v => v.OrderSum.Text,
                        value => value.ToString("C0"))
                    .DisposeWith(d);

                this.OneWayBind(this.ViewModel,
                    vm => vm.CreateTimeOrder,
                    v=>v.CreateTimeOrder.Text,
                    DateTimeToString)
                    .DisposeWith(d);

                this.OneWayBind(this.ViewModel,
                        vm => vm.Duration,
                        v => v.Duration.Text,
                        DurationValueConvert)
                    .DisposeWith(d);

                this.OneWayBind(this.ViewModel,
                        vm => vm.DeliverySource,
                        v => v.DeliverySource.Source)
                    .DisposeWith(d);

                this.OneWayBind(this.ViewModel,
                        vm => vm.DeliveryType,
                        v => v.DeliveryType.Text,
                        DeliveryTypeConvert)
                    .DisposeWith(d);

                // `DeliveryType` feeds two targets: the label text above and the visibility of the
                // "or earlier" element here.
                this.OneWayBind(this.ViewModel,
                        vm => vm.DeliveryType,
                        v => v.OrEarlier.Visibility,
                        OrEarlierVisibilityConvert)
                    .DisposeWith(d);
                
                this.OneWayBind(this.ViewModel,
                        vm => vm.DeliveryZone,
                        v => v.DeliveryZone.Text)
                    .DisposeWith(d);
                
                this.OneWayBind(this.ViewModel,
                        vm => vm.IsPaymentOrder,
                        v => v.PaymentStatus.Text,
                        IsPaymentOrderConvert)
                    .DisposeWith(d);

                this.BindCommand(this.ViewModel,
                        vm => vm.NavigateToCauseCancelCommand,
                        v => v.CancelButton)
                    .DisposeWith(d);
                
                this.BindCommand(ViewModel,
                        vm => vm.ConfirmOrderCommand, 
                        v => v.ConfirmButton)
                    .DisposeWith(d);

                this.BindCommand(ViewModel,
                        vm => vm.RemoveTimeTransferCommand,
                        v => v.RemoveTimeTransfer)
                    .DisposeWith(d);

                this.BindCommand(ViewModel,
                        vm => vm.AddTimeTransferCommand,
                        v => v.AddTimeTransfer)
                    .DisposeWith(d);

                // The binding runs in the reverse direction, from the view to the view model. The
                // view model receives the card's actual height after every layout change.
                // `ActualHeight` is 0 until the card is first measured.
                this.WhenAnyValue(v => v.OrderCardInfo.ActualHeight)
                    .BindTo(this.ViewModel, vm => vm.Height)
                    .DisposeWith(d);
            });
        }

        private string IsPaymentOrderConvert(bool isPayment)
        {
            if (!isPayment)
                return Widget.NotPaid.ToUpper();
            else
                return Widget.Paid.ToUpper();

        }

        /// <summary>
        /// Only `DeliveryByClient` shows the element. `Hidden` rather than `Collapsed` keeps its
        /// layout space, so the card height stays stable.
        /// </summary>
        private Visibility OrEarlierVisibilityConvert(OrderServiceTypes type)
        {
            if (type == OrderServiceTypes.DeliveryByClient)
                return Visibility.Visible;
            else
                return Visibility.Hidden;
        }

        /// <summary>
        /// Any type other than `DeliveryByCourier` is labelled as a preorder.
        /// </summary>
        private string DeliveryTypeConvert(OrderServiceTypes type)
        {
            if (type == OrderServiceTypes.DeliveryByCourier)
                return Widget.Delivery.ToUpper();
            else
                return Widget.Preorder.ToUpper();
        }

        /// <summary>
        /// Picks a label from the calendar day that `now + duration` falls on. For example, at
        /// 10:00 a 2:30 duration stays on today and shows "02:30". At 22:00 a 3-hour duration lands
        /// tomorrow and shows the Tomorrow label. A duration of four days shows the target date,
        /// such as "15 MARCH".
        /// </summary>
        private string DurationValueConvert(TimeSpan duration)
        {
            var now = DateTime.Now;
            var futureTime = now.Add(duration);
            
            if (futureTime.Date == now.Date)
                return duration.ToString(@"hh\:mm");

            if (futureTime.Date == now.Add(TimeSpan.FromDays(1)).Date)
                return Widget.Tomorrow.ToUpper();

            if (futureTime.Date == now.Add(TimeSpan.FromDays(2)).Date)
                return Widget.DayAfterTomorrow.ToUpper();
            
            // "dd MMMM" gives the day number and the full month name in the current culture, which
            // is then uppercased.
            if (futureTime.Date > now.Add(TimeSpan.FromDays(2)).Date)
                return futureTime.Date.ToString("dd MMMM").ToUpper();

            // This fallback is reached only when the target date is before today, which means a
            // negative duration. The custom TimeSpan format prints no sign, so -1:30 shows as
            // "01:30".
            return duration.ToString(@"hh\:mm");
        }
        
        /// <summary>
        /// "HH" is the 24-hour clock, so 14:05 shows as "14:05" rather than "02:05".
        /// </summary>
        private string DateTimeToString(DateTime dateTime)
        {
            return dateTime.ToString(@"HH:mm");
        }

        #region IViewFor

        /// <summary>
        /// Registering `ViewModel` as a dependency property lets `WhenAnyValue(v =&gt;
        /// v.ViewModel)` observe its changes.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            nameof(ViewModel),
            typeof(OrderViewModel),
            typeof(OrderView));

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (OrderViewModel)value;
        }

        public OrderViewModel ViewModel
        {
            get => (OrderViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        #endregion
    }
}
