namespace Plugin.App.Enums
{
    /// <summary>
    /// OrderService reports every order it drops from its list with New, whether confirmed or
    /// cancelled.
    /// </summary>
    public enum DeliveryOrderStatus
    {
        New,
        Pending,
        Overdue
    }
}
