/*
 * Notification data; Create is kept as a string rather than a parsed time, and Level may be null.
 */
using System;
using Plugin.App.Enums;

namespace Plugin.App.Models.Notification
{
    public class NotificationDto
    {
        public Guid Id { get; set; }

        public string Create { get; set; }

        public string Title { get; set; }


        public string Message { get; set; }

        public NotificationLevel? Level { get; set; }
    }
}
