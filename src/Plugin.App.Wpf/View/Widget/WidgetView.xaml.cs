/*
 * Window that hosts a status panel, a notification panel and an order list, all driven by one
 * WidgetViewModel. On activation it copies the view model into DataContext and passes ViewHost and
 * NotificationHost down to the child panels. It also fills the list from OrderList, shows the
 * order count on the panel button and wires that button to PanelButtonCommand. Every binding is
 * disposed on deactivation.
 */
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Input;
using Plugin.App.Wpf.ViewModel.Widget;
using ReactiveUI;

namespace Plugin.App.Wpf.View.Widget
{
    public partial class WidgetView : Window, IViewFor<WidgetViewModel>
    {
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(WidgetViewModel), typeof(WidgetView));

        public WidgetView()
        {
            InitializeComponent();
            this.WhenActivated(d =>
            {
                this.WhenAnyValue(x => x.ViewModel)
                    .BindTo(this, x => x.DataContext)
                    .DisposeWith(d);

                // This binding is two-way, so a view model that the status panel receives by
                // another route is also written back into ViewHost.
                this.Bind(ViewModel, vm => vm.ViewHost, v => v.StatusPanel.ViewModel)
                    .DisposeWith(d);
                
                this.Bind(ViewModel, vm => vm.NotificationHost, v => v.NotificationPanel.ViewModel)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.OrderList, v => v.OrderList.ItemsSource)
                    .DisposeWith(d);

                // The button's Content shows the number of items in OrderList. It is read again
                // whenever ViewModel, OrderList or its Count is reported as changed.
                this.WhenAnyValue(x => x.ViewModel.OrderList.Count)
                    .BindTo(this, x => x.PanelButton.Content)
                    .DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.PanelButtonCommand, v => v.PanelButton)
                    .DisposeWith(d);
            });
        }


        public WidgetViewModel ViewModel
        {
            get { return (WidgetViewModel) GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        object IViewFor.ViewModel
        {
            get { return ViewModel; }
            set { ViewModel = (WidgetViewModel) value; }
        }

        private void WidgetView_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            
        }

        private void WidgetView_OnMouseMove(object sender, MouseEventArgs e)
        {
            
        }
    }
}
