/*
 * Shows the notification service's list as a read-only collection that WPF can bind to. Changes
 * from the service's DynamicData stream are moved onto ReactiveUI's main-thread scheduler before
 * Bind applies them.
 */
using System;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using DynamicData;
using Plugin.App.Models.Notification;
using ReactiveUI;

namespace Plugin.App.Wpf.ViewModel.Notification
{
    public class NotificationManagerViewModel : ReactiveObject
    {
        /// <summary>
        /// Assigned by Bind in the constructor and kept in step with the service's change stream
        /// after that.
        /// </summary>
        private readonly ReadOnlyObservableCollection<NotificationDto> _notificationList;

        public ReadOnlyObservableCollection<NotificationDto> NotificationList => _notificationList;

        public NotificationManagerViewModel(INotificationService notificationService)
        {
            notificationService.NotificationListConnect()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _notificationList)
                .Subscribe();
        }
    }
}
