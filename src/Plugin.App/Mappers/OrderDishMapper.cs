/*
 * Maps an order item to the card's dish row. item.Product and each modifier's Product are read
 * without null checks, so they have to be set.
 */
using System.Linq;
using Plugin.App.Models;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Mappers
{
    public static class OrderDishMapper
    {
        /// <summary>
        /// Modifier names are joined with ", ". An item without modifiers gets an empty string.
        /// </summary>
        public static OrderDishDto ToOrderDish(this IOrderRootItem item) => new OrderDishDto
        {
            PositionId = item.Id,
            ProductId = item.Product.Id,
            NameDish = item.Product.Name,
            Modifications = string.Join(", ", item.AssignedModifiers.Select(m => m.Product.Name)),
            Count = item.Amount,
            MeasuringUnitName = item.Product.MeasuringUnit,
            Price = item.Price,
            ResultSum = item.ResultSum
        };
    }
}
