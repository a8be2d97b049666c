/*
 * Delivery cancellation cause; it travels in view events through NavigateOrderView, and NavigateTo
 * carries an OrderViewState.
 */
using System;
using Plugin.App.Enums;

namespace Plugin.App.Models
{
    public class DeliveryCancelCauseDto
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public bool IsVisible { get; set; }

        public bool IsVirtual { get; set; }

        public OrderViewState NavigateTo { get; set; }
    }
}
