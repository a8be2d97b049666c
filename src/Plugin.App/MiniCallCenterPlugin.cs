/*
 * The plug-in that iikoFront constructs. The constructor first sets the Serilog file logger, then
 * builds the Autofac container and registers view models and services with Splat. It then starts
 * the parts that need no WPF, adds the settings button, registers the WPF views and platform,
 * starts its own UI thread and finally starts the widget. Dispose stops the widget, order and
 * notification services, shuts the UI dispatcher down, removes the button, disposes the container
 * and flushes the log, in that order.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Autofac;
using LazyCache;
using LazyCache.Providers;
using Microsoft.Extensions.Caching.Memory;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.App.Services;
using Plugin.App.Wpf.ViewModel;
using Plugin.App.Wpf.ViewModel.Notification;
using Plugin.App.Wpf.ViewModel.Widget;
using Plugin.Sdk.Configs;
using Plugin.Sdk.Models;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Interfaces;
using ReactiveUI;
using ReactiveUI.Wpf;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;
using Serilog;
using Splat;
using TerminalService.Sdk;
using TerminalService.Sdk.Interfaces;

namespace Plugin.App
{
    /// <summary>
    /// Плагин, который создаёт iikoFront: конструктор запускает виджет доставки, Dispose останавливает
    /// </summary>
    public class MiniCallCenterPlugin : IFrontPlugin
    {
        private readonly IContainer _container;
        private readonly IDisposable _settingsButton;
        private readonly Dispatcher _uiDispatcher;

        public MiniCallCenterPlugin()
        {
            // An empty folder makes the log path relative: Logs/mcc.log under the current
            // directory.
            var pluginFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty;
            // This must precede BuildContainer, which registers the Log.Logger instance current at
            // that moment. If it came later, services would get Serilog's default silent logger.
            Log.Logger = new LoggerConfiguration()
                .WriteTo.File(Path.Combine(pluginFolder, "Logs", "mcc.log"))
                .CreateLogger();
            _container = BuildContainer();

            // Lazy singletons are created on first request. The notification view model then
            // resolves the same single-instance service that Start is called on below.
            Locator.CurrentMutable.RegisterLazySingleton(() => new StatusPanelViewModel());
            Locator.CurrentMutable.RegisterLazySingleton(() => new NotificationManagerViewModel(_container.Resolve<INotificationService>()));
            // Registers the Integration object as it is at this moment.
            Locator.CurrentMutable.RegisterConstant(PluginContext.Integration);
            Locator.CurrentMutable.RegisterConstant(_container.Resolve<IDialogService>());

            // Сначала то, что работает без WPF: заказы слушают ViewIsOrderChanged, уведомления, кнопка настроек
            _container.Resolve<IOrderService>();
            // Dispose calls Stop on this same single instance.
            _container.Resolve<INotificationService>().Start();
            // The returned handle is kept so Dispose can remove the button. Each click resolves
            // the single IViewService.
            _settingsButton = PluginContext.Operations.AddButtonToPluginsMenu("Настройки Mini Call Center",
                viewManager => _container.Resolve<IViewService>().ShowConfiguration(viewManager));

            // WPF: представления, поддержка WPF в ReactiveUI, свой поток UI, тема, виджет
            Locator.CurrentMutable.RegisterViewsForViewModels(Assembly.GetExecutingAssembly());
            // Sets RxApp.MainThreadScheduler before the widget starts, so ObserveOn calls made
            // from then on use the WPF dispatcher.
            WpfPlatform.Register();
            // The UI thread has to run before the widget starts, which is why this comes between
            // platform registration and the widget's Start.
            _uiDispatcher = StartUiThread();
            _container.Resolve<IWidgetService>().Start();
        }

        /// <summary>
        /// iikoFront запускает плагин в своём процессе без потока UI: плагин сам создаёт поток STA
        /// с приложением WPF, которое закрывается только явно, ждёт, пока оно запустится, и загружает в него тему
        /// </summary>
        private static Dispatcher StartUiThread()
        {
            // Disposed when the method returns, which is after Wait has seen the Set.
            using var started = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                // With explicit shutdown, closing windows never ends Run. Only Dispose's
                // InvokeShutdown does.
                var application = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
                application.Startup += (_, _) => started.Set();
                application.Run();
            }) { IsBackground = true, Name = "Mini Call Center UI" };
            // WPF needs an STA thread, and the apartment state can only be set before Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Blocks until Startup is raised on the new thread, so Application.Current is that
            // thread's application when it is read below.
            started.Wait();
            var dispatcher = Application.Current.Dispatcher;
            // Invoke runs synchronously on the UI thread, so the theme is loaded before the
            // dispatcher is returned.
            dispatcher.Invoke(() => new ResourceService());
            return dispatcher;
        }

        /// <summary>
        /// Контейнер сервисов плагина: сервисы iikoFront из PluginContext и по одному экземпляру каждого своего сервиса
        /// </summary>
        internal static IContainer BuildContainer()
        {
            // RegisterInstance captures Log.Logger, the PluginContext services, the credentials
            // and the configs path once, at build time. SingleInstance types get one object per
            // container. WidgetSettingsViewModel has Autofac's default lifetime, so each resolve
            // builds a new one that reads the configuration afresh.
            var builder = new ContainerBuilder();
            builder.RegisterInstance(Log.Logger).As<ILogger>();
            builder.RegisterInstance(PluginContext.Operations).As<IOperationService>();
            builder.RegisterInstance(PluginContext.Notifications).As<Resto.Front.Api.INotificationService>();
            builder.RegisterInstance(PluginContext.Integration).As<IPluginIntegrationService>();
            builder.RegisterInstance(PluginContext.Operations.GetCredentials()).As<ICredentials>();
            builder.RegisterInstance(new GeneralTerminalInfo(PluginContext.Integration.GetConfigsDirectoryPath()));
            builder.RegisterInstance(new CachingService(new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions())))).As<IAppCache>();
            builder.RegisterType<InProcessTerminalService>().As<ITerminalService>().SingleInstance();
            builder.RegisterType<OldPluginConfigurationService>().As<ConfigurationService<PluginConfiguration>>().SingleInstance();
            builder.RegisterType<PluginConfigurationService>().As<RemoteConfigurationService<PluginConfiguration>>().SingleInstance();
            builder.RegisterType<NotificationService>().As<INotificationService>().SingleInstance();
            builder.RegisterType<OrderService>().As<IOrderService>().SingleInstance();
            builder.RegisterType<CauseService>().As<ICauseService>().SingleInstance();
            builder.RegisterType<ViewService>().As<IViewService>().SingleInstance();
            builder.RegisterType<WidgetService>().As<IWidgetService>().SingleInstance();
            builder.RegisterType<DialogService>().As<IDialogService>().SingleInstance();
            builder.Register(context => new WidgetSettingsViewModel(context.Resolve<RemoteConfigurationService<PluginConfiguration>>()));
            return builder.Build();
        }

        public void Dispose()
        {
            // Services stop while the UI dispatcher and the container are still alive.
            _container.Resolve<IWidgetService>().Stop();
            _container.Resolve<IOrderService>().Stop();
            _container.Resolve<INotificationService>().Stop();
            // Ends the dispatcher loop, which lets Application.Run on the UI thread return.
            _uiDispatcher.InvokeShutdown();
            _settingsButton.Dispose();
            _container.Dispose();
            // Last, so messages logged by the Stop calls above are flushed to the file.
            Log.CloseAndFlush();
        }
    }
}
