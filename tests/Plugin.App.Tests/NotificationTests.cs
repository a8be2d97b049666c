/*
 * Sends one notification through the notification service and one as a terminal task named
 * "mcc_notification". The panel is expected to list both in arrival order and, 11 seconds later,
 * to keep only the Warning one, as a notification's lifetime depends on its level.
 */
using System;
using System.Linq;
using System.Threading;
using Plugin.App.Enums;
using Plugin.App.Interfaces;
using Plugin.App.Models.Notification;
using Plugin.App.Wpf.ViewModel.Notification;
using Xunit;

namespace Plugin.App.Tests
{
    public class NotificationTests
    {
        [Fact]
        public void Notifications_FromTheServicesAndTheTerminalTask_LeaveAfterTheirLevelsLifetime()
        {
            using var till = new Till();
            var service = till.Get<INotificationService>();
            service.Start();
            var panel = new NotificationManagerViewModel(service);

            service.SendNotification("Заказ", "Новый заказ", null);
            // CreateTask serializes the DTO to JSON and hands it to the subscribers of that task
            // name; the plug-in turns it back into a notification.
            till.Terminal.CreateTask("mcc_notification", new NotificationDto { Title = "Сервер", Message = "Обновление", Level = NotificationLevel.Warning });
            Assert.Equal(new[] { "Заказ", "Сервер" }, panel.NotificationList.Select(n => n.Title));
            Assert.Equal("Обновление", panel.NotificationList[1].Message);

            // Information lives 10 seconds, Warning 20
            Thread.Sleep(TimeSpan.FromSeconds(11));
            Assert.Equal("Сервер", Assert.Single(panel.NotificationList).Title);
        }
    }
}
