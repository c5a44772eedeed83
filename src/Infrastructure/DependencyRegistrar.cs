/*
 * Hooks into the base registrar to add this plugin's parts: a mapping between the admin settings
 * model and the stored settings, and a transient dictionary-conversion helper.
 */
using ObneRia.Nop.Core.Helpers;
using ObneRia.Nop.Plugins.AjaxFilters.Pro.Areas.Admin.Models;
using ObneRia.Nop.Plugins.AjaxFilters.Pro.Domain.Settings;
using ObneRia.Nop.Framework.DependancyRegistrar;
using Microsoft.Extensions.DependencyInjection;

namespace ObneRia.Nop.Plugins.AjaxFilters.Pro.Infrastructure
{
    public class DependencyRegistrar : BaseDependancyRegistrarnorveRia
    {
        protected override void CreateModelMappings()
        {
            this.CreateMvcModelMap<NopAjaxFiltersProSettingsModel, NopAjaxFiltersProSettings>();
        }
        protected override void RegisterPluginServices(IServiceCollection services)
        {
            // Transient, so every resolution gets a new helper instance.
            services.AddTransient<IConvertToDictionaryHelper, ConvertToDictionaryHelper>();
        }
    }
}
