// Stand-in for ReactiveUI.Fody's helpers: the weaver in ../Weaver makes the setter of each auto-property marked
// [Reactive] raise its change through ReactiveUI's RaiseAndSetIfChanged.
using System;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }
}
