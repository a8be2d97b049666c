/*
 * A TextBlock subclass that adds nothing of its own.
 */
using System.Windows.Controls;

namespace Plugin.App.Wpf.Helpers
{
    public class TextBlockExt : TextBlock
    {
    }
}
