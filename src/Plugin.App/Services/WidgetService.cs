/*
 * Keeps the widget window in step with the IsUsagePlugin configuration flag. Start reads the flag
 * once, opens the widget if it is set, publishes it on ViewIsOrderChanged, and then subscribes to
 * configuration changes. StatusHandler republishes each new flag and opens or closes the widget
 * only when the flag differs from IsActivated. Dispose ends that subscription.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Plugin.App.Attributes;
using Plugin.App.Helpers;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.Sdk.Configs;
using Plugin.Sdk.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Resto.Front.Api;
using Serilog;
using Serilog.Events;

namespace Plugin.App.Services
{
    public class WidgetService : IWidgetService, IDisposable
    {
        private ILogger _logger;
        private IViewService _viewService;
        private RemoteConfigurationService<PluginConfiguration> _configurationService;
        private readonly CompositeDisposable _disposable;
        private readonly Random _random;
        
        public WidgetService(ILogger logger,
                             IOperationService operationService,
                             IViewService viewService,
                             RemoteConfigurationService<PluginConfiguration> configurationService)
        {
            _logger = logger;
            _viewService = viewService;
            _configurationService = configurationService;
            _disposable = new CompositeDisposable();
            _random = new Random();
        }

        /// <summary>
        /// Last activation state acted on; StatusHandler compares each new flag against it, so a
        /// repeated value neither reopens nor recloses the widget.
        /// </summary>
        [Reactive]
        private bool IsActivated { get; set; }

        [LogExceptions("Exception in {Method}: {Exception}", LogEventLevel.Information)]
        public void Start()
        {
            _logger?.Information("Starting widget service");

            IsActivated = _configurationService.Get().IsUsagePlugin;

            if (IsActivated)
            {
                _viewService.ShowWidget();
            }
            
            RxPluginEventHelper.ViewIsOrderChanged.OnNext(IsActivated);
            
            // Null configurations are dropped, and Throttle passes one only after a quiet second.
            // For example, if the flag goes true then false within a second while IsActivated is
            // false, the handler sees only false and leaves the window alone. The handler runs on
            // a timer thread, and ViewService marshals window work to the dispatcher.
            _configurationService.Changed
                .WhereNotNull()
                .Throttle(TimeSpan.FromSeconds(1))
                .Subscribe(config => {
                    StatusHandler(new KeyValuePair<string, object>("activePlugin",config.IsUsagePlugin));
                })
                .DisposeWith(_disposable);
        }

        [LogExceptions("Exception in {Method}: {Exception}", LogEventLevel.Information)]
        private void StatusHandler(KeyValuePair<string, object> value)
        {
            if (string.Equals(value.Key, "activePlugin", StringComparison.CurrentCultureIgnoreCase))
                if (value.Value is bool isActivePlugin)
                {
                    _logger?.Information($"[D] Initialize dish list. Count position - {_random.Next(0, isActivePlugin.GetHashCode())}");
                    // ViewIsOrderChanged receives every flag, even when the widget state does not
                    // change.
                    RxPluginEventHelper.ViewIsOrderChanged.OnNext(isActivePlugin);
                    
                    // ShowWidget and CloseWidget return at once because they only queue dispatcher
                    // work, so IsActivated changes before the window actually opens or closes.
                    if (IsActivated == isActivePlugin) 
                        return;
                    if (isActivePlugin)
                    {
                        _viewService.ShowWidget();
                        IsActivated = isActivePlugin;
                    }
                    else
                    {
                        _viewService.CloseWidget();
                        IsActivated = isActivePlugin;
                    }
                }
        }
        
        public void Stop()
        {
        }
        
        ~WidgetService()
        {
            Dispose();
        }

        public void Dispose()
        {
            Stop();
            // Disposing the CompositeDisposable ends the configuration subscription.
            _disposable?.Dispose();
        }
    }
}
