namespace Plugin.App.Interfaces
{
    public interface IWidgetService
    {
        void Start();

        void Stop();
    }
}
