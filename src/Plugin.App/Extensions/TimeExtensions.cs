/*
 * Int-to-TimeSpan shorthands for timers and time shifts, plus HH:mm:ss formatting of a
 * notification date.
 */
using System;

namespace Plugin.App.Extensions
{
    public static class TimeExtensions
    {
        public static TimeSpan Milliseconds(this int value) => TimeSpan.FromMilliseconds(value);

        public static TimeSpan Minutes(this int value) => TimeSpan.FromMinutes(value);

        /// <summary>
        /// Дата для уведомления; без даты - текущая
        /// </summary>
        public static string ConvertDateToString(this DateTimeOffset? date) => (date ?? DateTimeOffset.Now).ToString("HH:mm:ss");
    }
}
