/*
 * Shows the accept-animation card for an order. On activation it exposes the view model as
 * DataContext, shows the order number through a localized template, and keeps the card height
 * synced both ways. When the completion handler is raised, it starts the view model's completion
 * command.
 */
using System.Threading;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ReactiveUI;

namespace Plugin.App.Wpf.View.Order
{
    public partial class AcceptAnimationView : UserControl, IViewFor<ViewModel.Order.AcceptAnimationViewModel>
    {
        public AcceptAnimationView()
        {
            InitializeComponent();

            // Each binding is added to the activation disposable, so it is removed on deactivation
            // and built again on the next activation.
            this.WhenActivated(d =>
            {
                this.WhenAnyValue(vm => vm.ViewModel)
                    .BindTo(this, v => v.DataContext)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.OrderNumber, v => v.OrderNumber.Text, OrderNumberConvert)
                    .DisposeWith(d);

                // This binding is two-way, so a height change on the card is written back to the
                // view model.
                this.Bind(
                        ViewModel,
                        vm => vm.Height,
                        v => v.AcceptCard.Height)
                    .DisposeWith(d);
            });
        }

        /// <summary>
        /// The number fills the template's {0} placeholder, so 42 appears in that slot.
        /// </summary>
        private string OrderNumberConvert(int orderNumber)
        {
            return string.Format(
                Plugin.App.Wpf.Resources.Localization.Widget.AcceptAnimationText,
                orderNumber);
        }

        public ViewModel.Order.AcceptAnimationViewModel? ViewModel { get; set; }

        object? IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (ViewModel.Order.AcceptAnimationViewModel?) value;
        }

        /// <summary>
        /// Execute returns a cold observable. RunAsync subscribes to it, which is what runs the
        /// command, and the result is not awaited.
        /// </summary>
        private void CompletedEvent(object sender, System.EventArgs e)
        {
            var vm = ViewModel;
            if (vm == null)
                return;
            
            vm.CompletedCommand
                .Execute()
                .RunAsync(CancellationToken.None);
        }
    }
}
