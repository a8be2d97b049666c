/*
 * Shared subject for the widget's open state; as a plain Subject it replays nothing to late
 * subscribers.
 */
using System.Reactive.Subjects;

namespace Plugin.App.Helpers
{
    public static class RxWindowHelper
    {
        public static readonly ISubject<bool> WidgetOpenStatus = new Subject<bool>();
    }
}
