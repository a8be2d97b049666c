/*
 * Update adds or replaces an order's status; Remove drops it.
 */
namespace Plugin.App.Enums
{
    public enum OrderListEventType
    {
        Update,
        Remove
    }
}
