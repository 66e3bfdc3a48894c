/*
 * Maps firmware templates between the view model and the repository model in both directions.
 * Timestamps and the firmware and type selections are copied unchanged, and the configuration goes
 * through MapFromViewModel or MapToViewModel. Collection overloads skip null entries and return a
 * materialised list, while the single-item overloads throw ArgumentNullException on null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syvilin.Bat.Drop.Repository.Models.Bat2;
using Syvilin.Bat.Drop.ViewModels.Template;

namespace Syvilin.Bat.Drop.Extensions
{
    public static class Bat2TemplateExtensions
    {
        public static IEnumerable<Template> MapFrom(this IEnumerable<Bat2TemplateViewModel> vms)
        {
            if (vms is null)
            {
                throw new ArgumentNullException(nameof(vms));
            }

            // Nulls are filtered out before Select, so the single-item overload never receives one
            // from here.
            return vms.Where(w => w is not null).Select(MapFrom).ToList();
        }

        public static Template MapFrom(this Bat2TemplateViewModel vm)
        {
            if (vm is null)
            {
                throw new ArgumentNullException(nameof(vm));
            }

            return new Template
            {
                CreatedTimeStamp = vm.CreatedTimeStamp,
                UpdatedTimeStamp = vm.UpdatedTimeStamp,
                Configuration = vm.Configuration.MapFromViewModel(),
                SelectedFirmware = vm.SelectedFirmware,
                SelectedType = vm.SelectedType
            };
        }

        public static IEnumerable<Bat2TemplateViewModel> MapTo(this IEnumerable<Template> models)
        {
            if (models is null)
            {
                throw new ArgumentNullException(nameof(models));
            }

            return models.Where(w => w is not null).Select(MapTo).ToList();
        }

        public static Bat2TemplateViewModel MapTo(this Template model)
        {
            if (model is null)
            {
                throw new ArgumentNullException(nameof(model));
            }
            
            // This mirrors MapFrom and copies the same five fields back.
            return new Bat2TemplateViewModel
            {
                CreatedTimeStamp = model.CreatedTimeStamp,
                UpdatedTimeStamp = model.UpdatedTimeStamp,
                Configuration = model.Configuration.MapToViewModel(),
                SelectedFirmware = model.SelectedFirmware,
                SelectedType = model.SelectedType
            };
        }
    }
}
