/*
 * Shows the view model's notification list in the `Notifications` items control. While the view is
 * active, the `ViewModel` dependency property is copied into `DataContext` so XAML bindings
 * resolve against it. `NotificationList` is bound one way to `ItemsSource`. Both bindings are
 * disposed when the view deactivates.
 */
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using DynamicData.Binding;
using Plugin.App.Models.Notification;
using Plugin.App.Wpf.ViewModel.Notification;
using ReactiveUI;

namespace Plugin.App.Wpf.View.Notification
{
    /// <summary>
    /// Логика взаимодействия для NotificationManagerView.xaml
    /// </summary>
    public partial class NotificationManagerView : UserControl, IViewFor<NotificationManagerViewModel>
    {
        public NotificationManagerView()
        {
            InitializeComponent();

            // The bindings exist only between activation and deactivation. Disposing them with `d`
            // drops the subscriptions when the control leaves the visual tree.
            this.WhenActivated(d =>
            {
                // The copy into `DataContext` is re-pushed on every view model change, so a
                // replaced view model also becomes the XAML data context.
                this.WhenAnyValue(x => x.ViewModel)
                    .BindTo(this, x => x.DataContext)
                    .DisposeWith(d);

                this.OneWayBind(
                        this.ViewModel,
                        vm => vm.NotificationList,
                        v => v.Notifications.ItemsSource)
                    .DisposeWith(d);
            });
        }

        #region IViewFor
        
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            nameof(ViewModel),
            typeof(NotificationManagerViewModel),
            typeof(NotificationManagerView));

        /// <summary>
        /// The untyped setter used by ReactiveUI casts directly, so assigning any other view model
        /// type throws `InvalidCastException`.
        /// </summary>
        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (NotificationManagerViewModel)value;
        }

        public NotificationManagerViewModel ViewModel
        {
            get => (NotificationManagerViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }
        
        #endregion
    }
}
