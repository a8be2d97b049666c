/*
 * Binds a view model to this view while it is active. The view model becomes the DataContext, so
 * XAML bindings resolve against it. The back button runs NavigateToOrder. Both bindings are
 * disposed on deactivation.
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
    /// Логика взаимодействия для DocumentationLinkView.xaml
    /// </summary>
    public partial class DocumentationLinkView : IViewFor<DocumentationLinkViewModel>
    {
        public DocumentationLinkView()
        {
            InitializeComponent();
            this.WhenActivated(d =>
            {
                this.WhenAnyValue(vm => vm.ViewModel)
                    .BindTo(this, v => v.DataContext)
                    .DisposeWith(d);
				this.BindCommand(ViewModel, vm => vm.NavigateToOrder, v => v.ButtonBackNavigate)
				    .DisposeWith(d);
            });
        }

        /// <summary>
        /// Assigning a non-null object that is not a DocumentationLinkViewModel throws
        /// InvalidCastException.
        /// </summary>
        object? IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (DocumentationLinkViewModel?)value;
        }

        public DocumentationLinkViewModel? ViewModel { get; set; }
    }   
}
