/*
 * Supplies the cancel causes that an order card can offer.
 */
using System.Collections.Generic;
using Plugin.App.Models;

namespace Plugin.App.Interfaces
{
    public interface ICauseService
    {
        IEnumerable<DeliveryCancelCauseDto> GetCancelCauseList();
    }
}
