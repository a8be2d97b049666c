/*
 * Collects a free-text comment before an order is cancelled. The back and cancel buttons are wired
 * to view-model commands. The order number and comment text are bound two-way. A left click on the
 * comment box calls the view model's InputComment, and that handler is removed again on
 * deactivation.
 */
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ReactiveUI;

namespace Plugin.App.Wpf.View.Order
{
    public partial class CauseCommentView : UserControl, IViewFor<ViewModel.Order.CauseCommentViewModel>
    {
        public ViewModel.Order.CauseCommentViewModel ViewModel { get; set; }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            // This is a plain cast, so assigning an object of another type throws.
            set => ViewModel = (ViewModel.Order.CauseCommentViewModel)value;
        }

        public CauseCommentView()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                this.WhenAnyValue(vm => vm.ViewModel)
                    .BindTo(this, v => v.DataContext)
                    .DisposeWith(d);
                
                this.BindCommand(ViewModel, vm => vm.NavigateToCauseList, v => v.ButtonBackNavigate)
                    .DisposeWith(d);
                
                this.BindCommand(ViewModel, vm => vm.CancelOrderCommand, v => v.ButtonCancelOrder)
                    .DisposeWith(d);

                // This binding is two-way, so edits to the text block's text would also reach
                // OrderNumber.
                this.Bind(
                        ViewModel,
                        vm => vm.OrderNumber,
                        v => v.OrderNumber.Text)
                    .DisposeWith(d);

                this.Bind(
                        ViewModel,
                        vm => vm.CauseComment,
                        v => v.CauseComment.Text)
                    .DisposeWith(d);

                // The view model is read when the click happens, not when the handler is created.
                var inputComment = new MouseButtonEventHandler((s, e) => this.ViewModel.InputComment());
                // Passing true for handledEventsToo makes the handler run even after the text box
                // marks the mouse-down as handled, which it does for its own text selection.
                CauseComment.AddHandler(UIElement.MouseLeftButtonDownEvent, inputComment, true);
                // Removing the handler on deactivation keeps each activation from adding another
                // copy, which would call InputComment more than once per click.
                Disposable.Create(() => CauseComment.RemoveHandler(UIElement.MouseLeftButtonDownEvent, inputComment))
                    .DisposeWith(d);
            });
        }

    }
}
