/*
 * Keeps an in-memory cache of notifications keyed by Guid and can play configured WAV sounds on
 * request. Notifications arrive through direct SendNotification calls or through terminal tasks
 * named "mcc_notification". Each one is added to the cache and pushed on NotificationEvent. Once
 * Start has subscribed, each is removed after a delay that depends on its level. Configuration is
 * read once at construction and replaced whenever the remote service reports a change.
 */
using DynamicData;
using Plugin.App.Extensions;
using Plugin.App.Enums;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.App.Models.Notification;
using Plugin.Sdk.Services;
using ReactiveUI;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Media;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Windows;
using TerminalService.Sdk.Extensions;
using TerminalService.Sdk.Interfaces;
using TerminalService.Sdk.Models.Terminals;

namespace Plugin.App.Services;

public class NotificationService :
    INotificationService
{
    private readonly Serilog.ILogger _logger;
    private readonly SoundPlayer _player;
    private readonly IDictionary<SoundType, string> _playSoundPathes;
    private readonly ITerminalService _terminalService;
    /// <summary>
    /// Keyed by each notification's Id, so AddOrUpdate with an existing Id replaces that entry
    /// instead of adding a second one.
    /// </summary>
    private readonly SourceCache<NotificationDto, Guid> _notificationList = new(q => q.Id);
    private readonly CompositeDisposable _disposable = new();
    private PluginConfiguration _configuration;
    /// <summary>
    /// How long a notification stays in the cache, by level; Start falls back to the Debug entry
    /// (60 s) when a notification has no level.
    /// </summary>
    private Dictionary<NotificationLevel, TimeSpan> LifeCycleTime { get; set; }
    public ISubject<NotificationDto> NotificationEvent { get; set; } = new Subject<NotificationDto>();

    public NotificationService(Serilog.ILogger logger, RemoteConfigurationService<PluginConfiguration> configurationService, ITerminalService terminalService)
    {
        _logger = logger;
        _player = new SoundPlayer();
        _terminalService = terminalService;
        _configuration = configurationService.Get();
        configurationService.Changed
            .WhereNotNull()
            .Subscribe(conf =>
            {
                _configuration = conf;
            })
            .DisposeWith(_disposable);
        
        // Sound files are resolved relative to the folder of the executing assembly; if that
        // folder is null, the path stays relative to the working directory.
        var soundFolder = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)??string.Empty,
            "App\\Wpf\\Resources\\Sound");
        
        LifeCycleTime = new Dictionary<NotificationLevel, TimeSpan>
        {
            {NotificationLevel.Debug,TimeSpan.FromSeconds(60)},
            {NotificationLevel.Error, TimeSpan.FromSeconds(30)},
            {NotificationLevel.Warning, TimeSpan.FromSeconds(20)},
            {NotificationLevel.Information, TimeSpan.FromSeconds(10)},
            {NotificationLevel.License, TimeSpan.FromMinutes(5)},
        };

        _playSoundPathes = new Dictionary<SoundType, string>
        {
            {SoundType.New, Path.Combine(soundFolder, "New.wav")},
            {SoundType.Pending, Path.Combine(soundFolder, "Pending.wav")},
            {SoundType.Overdue,Path.Combine(soundFolder, "Overdue.wav")}
        };
        
        // Terminal tasks take the same path as local calls, so they are cached, published and
        // expired identically.
        _terminalService.SubscribeTaskCreated<NotificationDto>("mcc_notification", TerminalMessageHandler);
    }

    private void TerminalMessageHandler(TerminalTask<NotificationDto> task)
    {
        var notification = task.Payload;
        // A null level becomes default(NotificationLevel), and no send date is passed for terminal
        // notifications.
        SendNotification(notification.Title,notification.Message,null,notification.Level??default);
    }

    public IObservable<IChangeSet<NotificationDto, Guid>> NotificationListConnect()
    {
        return _notificationList.Connect();
    }

    
    public void SendNotification(string title,string message, DateTimeOffset? sendDate, NotificationLevel level = NotificationLevel.Information )
    {
        var notification = new NotificationDto
        {
            Id = Guid.NewGuid(),
            Create = sendDate.ConvertDateToString(),
            Level = level,
            Message = message,
            Title = title
        };
        _notificationList.AddOrUpdate(notification);
        _logger?.Information("Create notification {0}",notification.Id);
        NotificationEvent.OnNext(notification);
    }

    public void SoundNotification(SoundType type)
    {
        // Reads the latest configuration on each call, so toggling sound takes effect without
        // restarting the service.
        if (!_configuration.IsEnableSoundNotification) return;
        try
        {
            // A missing or unreadable file throws here; it is caught and logged as a warning
            // instead of reaching the caller.
            _player.SoundLocation = _playSoundPathes[type];
            _player.Play();
        }
        catch (Exception ex)
        {
            _logger.Warning(ex, "Sound {Sound} crashed while playing {ExMessage}", _playSoundPathes[type], ex.Message);
        }
    }

    public void Start()
    {
        // NotificationEvent is a plain Subject, so notifications sent before Start runs are not
        // seen here and never expire.
        NotificationEvent
            .Where(q=>q!=null)
            .Delay(x=>Observable.Timer(LifeCycleTime[x.Level??NotificationLevel.Debug]))
            .Subscribe(e =>
            {
                // Removes only if the notification is still cached, so one already removed does
                // not trigger removal or logging again.
                if (_notificationList.Items.Any(q => q.Id == e.Id))
                {
                    _notificationList.Remove(e);
                    _logger?.Information("Notification {0} life cycle is die",e.Id);
                }
            })
            .DisposeWith(_disposable);
        
        _logger?.Information("Notification service is started");
    }

    public void Stop()
    {
        // Disposes both the configuration subscription and the expiry pipeline; subscriptions
        // added after this are disposed immediately, so Start cannot revive expiry.
        _disposable?.Dispose();
    }
    
}
