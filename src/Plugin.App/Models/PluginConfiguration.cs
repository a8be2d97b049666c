/*
 * Plugin settings with property defaults; WidgetService reads IsUsagePlugin to decide whether the
 * widget opens.
 */
namespace Plugin.App.Models
{
    public class PluginConfiguration
    {
        /// <summary>
        /// These are the initializer defaults. The older XML service's defaults differ: sound
        /// notification is on and the source strings are empty instead of null.
        /// </summary>
        public int MinutesToChangeStatus { get; set; } = 10;

        public int StepTimeTransferDelivery { get; set; } = 15;

        public int StepTimeTransferPreorder { get; set; } = 15;

        public string YandexEatSource { get; set; }

        public string DeliveryClubSource { get; set; }

        public string OwnDeliverySource { get; set; }

        public string OtherSource { get; set; }

        public bool IsEnableSoundNotification { get; set; }

        public bool IsDebug { get; set; }

        public bool IsUsagePlugin { get; set; } = true;
    }
}
