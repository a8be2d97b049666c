/*
 * Notification contract: a change stream keyed by Guid for the list view, sending, sounds, and
 * Start and Stop calls that the plug-in makes on load and in Dispose.
 */
using System;
using DynamicData;
using Plugin.App.Enums;
using Plugin.App.Models.Notification;

namespace Plugin.App.Interfaces
{
    public interface INotificationService
    {
        IObservable<IChangeSet<NotificationDto, Guid>> NotificationListConnect();

        void SendNotification(string title, string message, DateTimeOffset? sendDate, NotificationLevel level = NotificationLevel.Information);

        void SoundNotification(SoundType type);

        void Start();

        void Stop();
    }
}
