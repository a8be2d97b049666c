/*
 * One dish line of an order; ReactiveUI.Fody weaves each [Reactive] property to raise change
 * notifications, so bound views update when a value is set.
 */
using System;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Plugin.App.Models
{
    public class OrderDishDto: ReactiveObject
    {
        [Reactive]
        public Guid PositionId { get; set; }
        [Reactive]
        public Guid ProductId { get; set; }
        [Reactive]
        public bool IsCheckedDish { get; set; }

        [Reactive]
        public string NameDish { get; set; }

        [Reactive]
        public string Modifications { get; set; }

        [Reactive]
        public decimal Count { get; set; }

        [Reactive]
        public string MeasuringUnitName { get; set; }

        [Reactive]
        public decimal Price { get; set; }

        /// <summary>
        /// ResultSum is set on its own and is not computed here from Count and Price.
        /// </summary>
        [Reactive]
        public decimal ResultSum { get; set; }
    }
}
