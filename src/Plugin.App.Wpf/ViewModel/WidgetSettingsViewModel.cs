/*
 * Edits the widget's part of PluginConfiguration. The constructor reads the configuration once
 * into bindable properties. AcceptSettingsCommand copies them onto the configuration as read at
 * the moment of saving and saves it. The form also shows a QR code built from Setting.LinkQrCode.
 */
using System.Reactive;
using System.Windows.Media;
using Plugin.App.Models;
using Plugin.App.Wpf.Extension;
using Plugin.App.Wpf.Resources.Localization;
using Plugin.Sdk.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Plugin.App.Wpf.ViewModel
{
    public class WidgetSettingsViewModel : ReactiveObject
    {
        private readonly RemoteConfigurationService<PluginConfiguration> _configurationService;

        [Reactive] public int MinutesToChangeStatus { get; set; }
        [Reactive] public string YandexEatSource { get; set; }
        [Reactive] public string DeliveryClubSource { get; set; }
        [Reactive] public string OwnDeliverySource { get; set; }
        [Reactive] public string OtherSource { get; set; }
        [Reactive] public int StepTimeTransferDelivery { get; set; }
        [Reactive] public int StepTimeTransferPreorder { get; set; }
        [Reactive] public bool IsEnableSoundNotification { get; set; }
        [Reactive] public DrawingImage QrCode { get; set; }
        [Reactive] public ReactiveCommand<Unit, Unit> AcceptSettingsCommand { get; set; }

        public WidgetSettingsViewModel(RemoteConfigurationService<PluginConfiguration> configurationService)
        {
            _configurationService = configurationService;

            // Read once. Changes made elsewhere after the form opens are not reflected in these
            // fields.
            var configuration = configurationService.Get();
            MinutesToChangeStatus = configuration.MinutesToChangeStatus;
            YandexEatSource = configuration.YandexEatSource;
            DeliveryClubSource = configuration.DeliveryClubSource;
            OwnDeliverySource = configuration.OwnDeliverySource;
            OtherSource = configuration.OtherSource;
            StepTimeTransferDelivery = configuration.StepTimeTransferDelivery;
            StepTimeTransferPreorder = configuration.StepTimeTransferPreorder;
            IsEnableSoundNotification = configuration.IsEnableSoundNotification;

            // No canExecute observable is given, so the command is always enabled.
            AcceptSettingsCommand = ReactiveCommand.Create(AcceptSettings);
            QrCode = Setting.LinkQrCode.GetQrCode(150);
        }

        /// <summary>
        /// Сохраняем настройки, остальная конфигурация остаётся прежней
        /// </summary>
        private void AcceptSettings()
        {
            // Read again at the moment of saving rather than reusing the constructor's copy, so
            // the fields this form does not edit are saved as they are now.
            var configuration = _configurationService.Get();
            configuration.MinutesToChangeStatus = MinutesToChangeStatus;
            configuration.YandexEatSource = YandexEatSource;
            configuration.DeliveryClubSource = DeliveryClubSource;
            configuration.OwnDeliverySource = OwnDeliverySource;
            configuration.OtherSource = OtherSource;
            configuration.StepTimeTransferDelivery = StepTimeTransferDelivery;
            configuration.StepTimeTransferPreorder = StepTimeTransferPreorder;
            configuration.IsEnableSoundNotification = IsEnableSoundNotification;
            // The whole configuration object is passed to Save, not only the edited fields.
            _configurationService.Save(configuration);
        }
    }
}
