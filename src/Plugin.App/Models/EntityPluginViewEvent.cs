/*
 * Immutable payload pushed on ChangeOrderView by NavigateOrderView, carrying the order, target
 * view state, optional cancel cause, a height and a comment.
 */
using Plugin.App.Enums;

namespace Plugin.App.Models
{
    /// <summary>
    /// As a struct, default(EntityPluginViewEvent&lt;T&gt;) skips the constructor, leaving Entity,
    /// CancelCause and Comment null and Height zero.
    /// </summary>
    public struct EntityPluginViewEvent<T> where T : class
    {
        public EntityPluginViewEvent(T entity, OrderViewState state, DeliveryCancelCauseDto cancelCause, double height, string comment = null)
        {
            Entity = entity;
            State = state;
            CancelCause = cancelCause;
            Height = height;
            Comment = comment;
        }

        public T Entity { get; }

        public OrderViewState State { get; }

        public DeliveryCancelCauseDto CancelCause { get; }

        public double Height { get; }

        public string Comment { get; }
    }
}
