/*
 * Severity levels for notifications; Information is the default.
 */
namespace Plugin.App.Enums
{
    public enum NotificationLevel
    {
        Information,
        Warning,
        Error,
        Debug,
        License
    }
}
