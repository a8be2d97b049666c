/*
 * Builds the cancel-cause list for the order card. Each delivery cancel cause from iikoFront
 * becomes a visible item that leads to the comment screen, in the order iikoFront returns them.
 * One virtual "no dish" item leading to NoDishCause is appended last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Plugin.App.Enums;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.App.Wpf.Resources.Localization;
using Resto.Front.Api;

namespace Plugin.App.Services
{
    public class CauseService : ICauseService
    {
        private readonly IOperationService _operationService;

        public CauseService(IOperationService operationService)
        {
            _operationService = operationService;
        }

        /// <summary>
        /// Причины отмены доставки из iikoFront и виртуальная причина "нет блюда", которая отменяет с первой из них
        /// </summary>
        public IEnumerable<DeliveryCancelCauseDto> GetCancelCauseList()
        {
            var causes = _operationService
                .GetDeliveryCancelCauses()
                .Select(cause => new DeliveryCancelCauseDto
                {
                    Id = cause.Id,
                    Name = cause.Name,
                    IsVisible = true,
                    NavigateTo = OrderViewState.CauseComment
                })
                .ToList();

            // The virtual cause reuses the first real cause's Id. With an empty list, it falls
            // back to Guid.Empty.
            causes.Add(new DeliveryCancelCauseDto
            {
                Id = causes.FirstOrDefault()?.Id ?? Guid.Empty,
                Name = Widget.CauseNoDish,
                IsVisible = true,
                IsVirtual = true,
                NavigateTo = OrderViewState.NoDishCause
            });
            return causes;
        }
    }
}
