/*
 * Shows four order counters from a StatusPanelViewModel as text: delivery orders, new, overdue and
 * pending. The bindings are created each time the control is activated and disposed with that
 * activation. ViewModel is a dependency property, so a parent view can assign it through a
 * binding.
 */
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using Plugin.App.Wpf.ViewModel.Widget;
using ReactiveUI;

namespace Plugin.App.Wpf.View.Widget
{
    public partial class StatusPanelView : UserControl, IViewFor<StatusPanelViewModel>
    {
        public StatusPanelView()
        {
            InitializeComponent();
            // Adding each binding to d makes it stop updating when the control is deactivated; the
            // next activation builds it again.
            this.WhenActivated(d =>
            {
                this.OneWayBind(ViewModel, vm => vm.CountOrders, v => v.DeliveryOrderCount.Text)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.CountNewOrders, v => v.NewOrdersCount.Text)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.CountOverdueOrders, v => v.OverdueOrdersCount.Text)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.CountPendingOrders, v => v.PendingOrdersCount.Text)
                    .DisposeWith(d);
            });
        }

        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(StatusPanelViewModel), typeof(StatusPanelView));

        public StatusPanelViewModel ViewModel
        {
            get { return (StatusPanelViewModel) GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        object IViewFor.ViewModel
        {
            get { return ViewModel; }
            set { ViewModel = (StatusPanelViewModel) value; }
        }
    }
}
