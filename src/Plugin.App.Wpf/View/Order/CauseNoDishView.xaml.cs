/*
 * Binds a view model to this view while it is active. The view model becomes the DataContext, and
 * its dish list, height and order number are shown. The back, cancel and cancel-with-stop-list
 * buttons run its commands. The stop-list button is visible only while IsEnableStopListButton is
 * true. Each binding is tied to the activation's disposable, so it is released on deactivation.
 */
using System.Reactive;
using ReactiveUI;
using DynamicData;
using Plugin.App.Models;
using System.Windows;
using System.Reactive.Disposables;
using Plugin.App.Wpf.ViewModel.Order;

namespace Plugin.App.Wpf.View.Order
{
    /// <summary>
    /// Логика взаимодействия для CauseNoDishView.xaml
    /// </summary>
    public partial class CauseNoDishView : IViewFor<CauseNoDishViewModel>
    {
        public CauseNoDishView()
        {
            InitializeComponent();
            // The bindings exist only while the view is activated, and deactivation disposes every
            // one of them together.
            this.WhenActivated(
                disposable =>
                {
                    // Биндим состояния
                    this.WhenAnyValue(vm => vm.ViewModel)
                        .BindTo(this, v => v.DataContext)
                        .DisposeWith(disposable);

                    // Биндим отмену блюд
                    this.OneWayBind(ViewModel, vm => vm.DishList, v => v.DishList.ItemsSource)
                        .DisposeWith(disposable);
                    // The view model's Height sets only the card's minimum height, so the card can
                    // grow past it but not shrink below it.
                    this.OneWayBind(ViewModel, vm => vm.Height, v => v.DishListCauseCancelCard.MinHeight)
                        .DisposeWith(disposable);

                    // Кнопка назад
                    this.BindCommand(ViewModel, vm => vm.NavigateToCauseList, v => v.ButtonBackNavigate)
                        .DisposeWith(disposable);

                    // Биндим номер заказа
                    this.OneWayBind(ViewModel, vm => vm.OrderNumber, v => v.OrderNumber.Text)
                        .DisposeWith(disposable);

                    // Кнопка отменить заказ
                    this.BindCommand(ViewModel, vm => vm.CancelOrderCommand, v => v.ButtonCancelOrder)
                        .DisposeWith(disposable);

                    // Кнопка отменить со стоп-листом
                    this.BindCommand(ViewModel, vm => vm.CancelOrderWithStopListCommand, v => v.ButtonCancelOrderWithStopList)
                        .DisposeWith(disposable);

                    // Видимость кнопки отменить со стоп-листом
                    this.OneWayBind(ViewModel, vm => vm.IsEnableStopListButton, v => v.ButtonCancelOrderWithStopList.Visibility, IsVisibilityConverter)
                        .DisposeWith(disposable);
                });
        }

        /// <summary>
        /// False maps to Hidden rather than Collapsed, so the stop-list button keeps its layout
        /// space while invisible.
        /// </summary>
        private Visibility IsVisibilityConverter(bool value)
        {
            return !value ? Visibility.Hidden : Visibility.Visible;
        }

        public CauseNoDishViewModel? ViewModel { get; set; }

        /// <summary>
        /// This is the non-generic IViewFor property. Assigning an object that is not a
        /// CauseNoDishViewModel throws InvalidCastException, while null clears the view model.
        /// </summary>
        object? IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (CauseNoDishViewModel?)value;
        }
    }
}
