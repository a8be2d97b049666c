/*
 * Card that shows a QR code for the link held in Setting.LinkQrCode. It keeps the base card state
 * and only adds the image, which is built once in the constructor with the argument 150.
 */
using System.Windows.Media;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.App.Wpf.Extension;
using Plugin.App.Wpf.Resources.Localization;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Wpf.ViewModel.Order
{
    public class DocumentationLinkViewModel : BaseCardViewModel
    {
        [Reactive] public DrawingImage QrCode { get; set; }

        public DocumentationLinkViewModel(IOrderService orderService, EntityPluginViewEvent<IDeliveryOrder> viewEvent) :
            base(orderService,
                viewEvent)
        {
            QrCode = Setting.LinkQrCode.GetQrCode(150);
        }
    }
}
