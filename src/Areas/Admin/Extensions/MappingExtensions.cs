/*
 * Converts between the plugin's stored settings and the admin settings model in both directions,
 * each call passing the source and destination types explicitly to
 * AutoMapperConfigurationnorveRia.MapTo so the mapping for that type pair is chosen there.
 */
using ObneRia.Nop.Framework.AutoMapper;
using ObneRia.Nop.Plugins.AjaxFilters.Pro.Areas.Admin.Models;
using ObneRia.Nop.Plugins.AjaxFilters.Pro.Domain.Settings;

namespace ObneRia.Nop.Plugins.AjaxFilters.Pro.Areas.Admin.Extensions
{
    public static class MappingExtensions
    {
        public static NopAjaxFiltersProSettingsModel ToModel(this NopAjaxFiltersProSettings nopAjaxFiltersProSettings)
        {
            return AutoMapperConfigurationnorveRia.MapTo<NopAjaxFiltersProSettings, NopAjaxFiltersProSettingsModel>(nopAjaxFiltersProSettings);
        }

        public static NopAjaxFiltersProSettings ToEntity(this NopAjaxFiltersProSettingsModel nopAjaxFiltersProSettingsModel)
        {
            return AutoMapperConfigurationnorveRia.MapTo<NopAjaxFiltersProSettingsModel, NopAjaxFiltersProSettings>(nopAjaxFiltersProSettingsModel);
        }
    }
}
