namespace Plugin.App.Enums
{
    /// <summary>
    /// OrderService.SoundNotification skips New and Ready while its order list is empty; Pending
    /// and Overdue always pass through.
    /// </summary>
    public enum SoundType
    {
        New,
        Pending,
        Overdue,
        Ready
    }
}
