/*
 * Maps Bat2Connect templates between the view model and the repository model. It copies the
 * timestamps and name, renames Version to FirmwareVersion and back, and hands the configuration to
 * the configuration extensions for the section-by-section conversion. As there, single-item
 * mappers throw ArgumentNullException on null, and sequence mappers drop null items and build
 * their result eagerly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using model = Syvilin.Bat.Drop.Repository.Models.Bat2Connect;
using viewModel = Syvilin.Bat.Drop.ViewModels.Template;

namespace Syvilin.Bat.Drop.Extensions
{
    public static class Bat2ConnectTemplateExtensions
    {
        #region Public methods

        #region ViewModel -> model

        public static IEnumerable<model.Template> MapFrom(this IEnumerable<viewModel.Bat2ConnectTemplateViewModel> vms)
        {
            if (vms != null)
            {
                // ToList maps every template immediately, so a template with an incomplete
                // configuration throws during this call.
                return vms.Where(w => w != null).Select(MapFrom).ToList();
            }

            throw new ArgumentNullException(nameof(vms));
        }

        public static model.Template MapFrom(this viewModel.Bat2ConnectTemplateViewModel vm)
        {
            if (vm != null)
            {
                // A null Configuration throws ArgumentNullException from the configuration
                // MapFrom, because that extension method is called on the value itself.
                return new model.Template
                {
                    CreatedTimeStamp = vm.CreatedTimeStamp,
                    UpdatedTimeStamp = vm.UpdatedTimeStamp,
                    FirmwareVersion = vm.Version,
                    Name = vm.Name,
                    Configuration = vm.Configuration.MapFrom()
                };
            }

            throw new ArgumentNullException(nameof(vm));
        }

        #endregion

        #region model -> ViewModel

        public static IEnumerable<viewModel.Bat2ConnectTemplateViewModel> MapTo(this IEnumerable<model.Template> models)
        {
            if (models != null)
            {
                return models.Where(w => w != null).Select(MapTo).ToList();
            }

            throw new ArgumentNullException(nameof(models));
        }

        public static viewModel.Bat2ConnectTemplateViewModel MapTo(this model.Template model)
        {
            if (model != null)
            {
                // The stored configuration goes through the configuration MapTo, which also adds
                // the default growth curves and strips token prefixes.
                return new viewModel.Bat2ConnectTemplateViewModel
                {
                    CreatedTimeStamp = model.CreatedTimeStamp,
                    UpdatedTimeStamp = model.UpdatedTimeStamp,
                    Version = model.FirmwareVersion,
                    Name = model.Name,
                    Configuration = model.Configuration.MapTo()
                };
            }

            throw new ArgumentNullException(nameof(model));
        }

        #endregion

        #endregion
    }
}
