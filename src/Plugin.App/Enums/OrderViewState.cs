/*
 * States that an order card can navigate to.
 */
namespace Plugin.App.Enums
{
    public enum OrderViewState
    {
        Order,
        Information,
        CauseList,
        CauseComment,
        NoDishCause,
        CancelCard,
        ConfirmCard
    }
}
