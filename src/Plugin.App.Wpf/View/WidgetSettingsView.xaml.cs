/*
 * Settings form for the widget, with a sound-notification checkbox, a QR code image, text fields
 * for four order source names and three timing values, and an accept button. Every field except
 * the QR code is bound both ways, so edits are written into the WidgetSettingsViewModel properties
 * as they happen. The accept button is wired to AcceptSettingsCommand. Bindings are created on
 * activation and disposed on deactivation.
 */
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using Plugin.App.Wpf.ViewModel;
using ReactiveUI;

namespace Plugin.App.Wpf.View
{
    public partial class WidgetSettingsView : UserControl, IViewFor<WidgetSettingsViewModel>
    {
        public WidgetSettingsView()
        {
            InitializeComponent();

            this.WhenActivated(dispose =>
            {
                // Keeping DataContext equal to ViewModel lets any bindings declared in XAML
                // resolve against the same view model that these code bindings use.
                this.WhenAnyValue(x => x.ViewModel)
                    .BindTo(this, x => x.DataContext)
                    .DisposeWith(dispose);

                this.Bind(ViewModel, vm => vm.IsEnableSoundNotification,
                        v => v.IsEnableSoundNotificationCheckBox.IsChecked)
                    .DisposeWith(dispose);

                // This binding is one-way, so the image only displays whatever QrCode the view
                // model provides.
                this.OneWayBind(ViewModel, vm => vm.QrCode,
                        v => v.QrCode.Source)
                    .DisposeWith(dispose);

                this.BindCommand(ViewModel, vm => vm.AcceptSettingsCommand, v => v.AcceptSettingsButton)
                    .DisposeWith(dispose);

                this.Bind(ViewModel, vm => vm.YandexEatSource, v=>v.YandexSourceTextBox.Text)
                    .DisposeWith(dispose);
                this.Bind(ViewModel, vm => vm.DeliveryClubSource, v=>v.DeliveryClubSourceTextBox.Text)
                    .DisposeWith(dispose);
                this.Bind(ViewModel, vm => vm.OwnDeliverySource, v=>v.OwnDeliverySource.Text)
                    .DisposeWith(dispose);
                this.Bind(ViewModel, vm => vm.OtherSource, v=>v.OtherSource.Text)
                    .DisposeWith(dispose);
                
                
                // The minutes and step values are edited as raw text. What happens to input that
                // does not fit the property type depends on ReactiveUI's binding converters.
                this.Bind(ViewModel, vm => vm.MinutesToChangeStatus, v=>v.MinutesToChangeStatus.Text)
                    .DisposeWith(dispose);
                this.Bind(ViewModel, vm => vm.StepTimeTransferDelivery, v=>v.StepTimeTransferDelivery.Text)
                    .DisposeWith(dispose);
                this.Bind(ViewModel, vm => vm.StepTimeTransferPreorder, v=>v.StepTimeTransferPreorder.Text)
                    .DisposeWith(dispose);
            });
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (WidgetSettingsViewModel) value;
        }

        public WidgetSettingsViewModel ViewModel
        {
            get { return (WidgetSettingsViewModel) GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(WidgetSettingsViewModel), typeof(WidgetSettingsView));
    }
}
