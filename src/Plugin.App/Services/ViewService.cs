/*
 * Opens and closes the plugin's WPF windows: a settings dialog, and the widget window whose view
 * model is built from services resolved out of the Autofac scope. ShowWidget and CloseWidget both
 * move their work onto the application dispatcher, so they can be called from background threads.
 * The widget window is remembered in _widget so that CloseWidget can close that same window later
 * by setting its DialogResult.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Autofac;
using Plugin.App.Attributes;
using Plugin.App.Interfaces;
using Plugin.App.Wpf.ViewModel;
using Plugin.App.Wpf.ViewModel.Widget;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Enums;
using Plugin.Sdk.Wpf.Helpers;
using Plugin.Sdk.Wpf.Interfaces;
using ReactiveUI;
using Resto.Front.Api;
using Serilog;
using Serilog.Events;
using Splat;

namespace Plugin.App.Services
{
    public class ViewService : IViewService
    {
        private readonly IDialogService _dialogService;
        
        private readonly ILogger _logger;

        private readonly IOperationService _operationService;

        private readonly IOrderService _orderService;

        private readonly ICauseService _causeService;
            
        private readonly INotificationService _notificationService;

        private readonly RemoteConfigurationService<Models.PluginConfiguration> _configurationService;

        /// <summary>
        /// Last widget window shown; it is not cleared after closing, which is why CloseWidget also
        /// checks IsLoaded.
        /// </summary>
        private IViewFor _widget;
        
        /// <summary>
        /// Services are resolved eagerly, so a missing registration fails here rather than when a
        /// window opens.
        /// </summary>
        public ViewService(ILifetimeScope scope)
        {
            _dialogService = scope.Resolve<IDialogService>();
            _logger = scope.Resolve<ILogger>();
            _operationService = scope.Resolve<IOperationService>();
            _orderService = scope.Resolve<IOrderService>();
            _causeService = scope.Resolve<ICauseService>();
            _notificationService = scope.Resolve<INotificationService>();
            _configurationService = scope.Resolve<RemoteConfigurationService<Models.PluginConfiguration>>();
        }
        
        public void ShowConfiguration(Resto.Front.Api.UI.IViewManager viewManager)
        {
            _dialogService.ShowDialog<WidgetSettingsViewModel>(
                ProcessAttachingType.Taskbar,
                ScreenHelper.GetPrimaryScreen(), 
                new NamedParameter("viewManager", viewManager));
        }

        public void CloseWidget()
        {
            // The null-conditionals make this a no-op when there is no WPF Application or
            // dispatcher.
            Application.Current?.Dispatcher?.InvokeAsync(()=>
            {
                if (_widget is Window {IsLoaded: true} dialog)
                    dialog.Dispatcher?.InvokeAsync(()=> dialog.DialogResult = true);

                return Task.CompletedTask;
            });
        }

        [LogExceptions("Exception in {Method}: {Exception}", LogEventLevel.Information)]
        public void ShowWidget()
        {
            Application.Current?.Dispatcher.InvokeAsync(()=>
            {
                 ShowWidgetViewModel();
                 return Task.CompletedTask;
            });
        }
        
        [LogExceptions("Exception in {Method}: {Exception}", LogEventLevel.Information)]
        private void ShowWidgetViewModel()
        {
            static WidgetViewModel Reference() => Locator.Current.GetService<WidgetViewModel>();
            
            // A WidgetViewModel registered in Splat's locator is reused; a new one is built from
            // this service's dependencies only when none is registered.
            var model = Reference() ?? new WidgetViewModel(_logger, _operationService, _orderService, _causeService, _notificationService, _configurationService);
            var viewLocator = Locator.Current.GetService<IViewLocator>() ?? throw new NullReferenceException("ViewLocator is null");
            var view = viewLocator.ResolveView(model) ?? throw new NullReferenceException("View is null");

            // ViewModel and _widget are set before ShowDialog, because ShowDialog blocks until the
            // window closes.
            if(view is Window window)
            {
                _widget = view;
                view.ViewModel = model;
                window.ShowDialog();
            } 
            else throw new Exception("ViewModel does not have associated Window");
        }
    }
}
