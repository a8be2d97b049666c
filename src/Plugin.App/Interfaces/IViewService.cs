using Resto.Front.Api.UI;

namespace Plugin.App.Interfaces
{
    public interface IViewService
    {
        void ShowConfiguration(IViewManager viewManager);

        void ShowWidget();

        void CloseWidget();
    }
}
