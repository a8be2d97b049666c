/*
 * Lets the user pick a reason for cancelling a delivery. The view model's cancel causes fill the
 * cause list, and the back button is wired to the view model's navigation command. Here the view
 * model lives in a dependency property.
 */
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using ReactiveUI;

namespace Plugin.App.Wpf.View.Order
{
    public partial class CauseCancelView : UserControl, IViewFor<ViewModel.Order.CauseCancelViewModel>
    {
        /// <summary>
        /// Storing the view model as a dependency property lets it be set from XAML. It starts as
        /// null, so nothing is bound until one is assigned.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register(
                "ViewModel",
                typeof(ViewModel.Order.CauseCancelViewModel),
                typeof(CauseCancelView),
                new PropertyMetadata(null));

        public ViewModel.Order.CauseCancelViewModel ViewModel
        {
            get => (ViewModel.Order.CauseCancelViewModel) GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        object? IViewFor.ViewModel
        {
            get => ViewModel;
            // A value of any other type throws InvalidCastException here rather than being
            // ignored.
            set => ViewModel = (ViewModel.Order.CauseCancelViewModel?) value;
        }

        public CauseCancelView()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                this.WhenAnyValue(vm => vm.ViewModel)
                    .BindTo(this, v => v.DataContext)
                    .DisposeWith(d);

                // This binding is one-way, so the list reflects the view model's collection, but
                // selections made in the list are not pushed back through this binding.
                this.OneWayBind(
                        ViewModel,
                        vm => vm.DeliveryCancelCauses,
                        v => v.CauseList.ItemsSource)
                    .DisposeWith(d);

                // The button's command and its enabled state follow the NavigateToOrder command.
                this.BindCommand(ViewModel, vm => vm.NavigateToOrder, v => v.ButtonBackNavigate)
                    .DisposeWith(d);
            });
        }
    }
}
