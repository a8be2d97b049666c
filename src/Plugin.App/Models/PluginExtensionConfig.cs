/*
 * Extra configuration with a single string setting.
 */
namespace Plugin.App.Models
{
    public class PluginExtensionConfig
    {
        public string IikoWebServer { get; set; }
    }
}
