/*
 * Points the SDK theme resource service at the shared colour dictionaries, fixes IsDarkTheme to
 * false, and calls Load as soon as the service is built.
 */
using Plugin.Sdk.Wpf.Services;

namespace Plugin.App.Services
{
    public class ResourceService : Sdk.Wpf.Services.ResourceService
    {
        protected override string DarkThemeUri => "/Plugin.Sdk.Wpf.General;component/Styles/theme.colors.dark.xaml";

        protected override string LightThemeUri => "/Plugin.Sdk.Wpf.General;component/Styles/theme.colors.light.xaml";

        public ResourceService()
        {
            Load();
        }

        protected override bool IsDarkTheme => false;
    }
}
