/*
 * Plugin entry point, built on the admin widget plugin base class and given the menu items,
 * resource name, system name, trial flag and store URL from the Plugin constants. Installing
 * refuses PostgreSQL databases and otherwise defers to the base install. The additional-settings
 * hook registers the plugin as an active widget. Every widget zone is rendered by the same view
 * component.
 */
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Domain.Cms;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Localization;
using Nop.Services.Configuration;
using Nop.Services.Cms;
using ObneRia.Nop.Framework.Plugin;
using ObneRia.Nop.Plugins.AjaxFilters.Pro.Infrastructure.Constants;
using System;

namespace ObneRia.Nop.Plugins.AjaxFilters.Pro.Infrastructure
{
    public class AjaxFiltersProPlugin : BaseAdminWidgetPluginnorveRia
    {
        private readonly ISettingService _settingService;
        private readonly WidgetSettings _widgetSettings;

        public AjaxFiltersProPlugin(ISettingService settingService,
            WidgetSettings widgetSettings)
            : base(Plugin.MenuItems,
                  Plugin.ResourceName,
                  Plugin.SystemName,
                  Plugin.IsTrialVersion,
                  Plugin.UrlInStore)
        {
            _settingService = settingService;
            _widgetSettings = widgetSettings;
        }

        public override string GetConfigurationPageUrl()
        {
            return $"{StoreLocation}Admin/AjaxFiltersProAdmin/Settings";
        }

        protected override async Task InstallAdditionalSettingsAsync()
        {
            // add the widget
            if (!_widgetSettings.ActiveWidgetSystemNames.Contains(Plugin.SystemName))
            {
                _widgetSettings.ActiveWidgetSystemNames.Add(Plugin.SystemName);

                await _settingService.SaveSettingAsync(_widgetSettings);
            }
        }

        public override async Task InstallAsync()
        {
            // Runs before base.InstallAsync, so an unsupported provider fails with a NopException
            // before any base install step runs.
            var settings = DataSettingsManager.LoadSettings();
            if (settings.DataProvider == DataProviderType.PostgreSQL)
            {
                throw new NopException("There is no PostgreSQL support in the Ajax Filters plugin");
            }

            await base.InstallAsync();
        }

        /// <summary>
        /// The zone argument is ignored: whatever zone the widget is placed in gets
        /// AjaxFiltersProComponent.
        /// </summary>
        public override Type GetWidgetViewComponent(string widgetZone)
        {
            return typeof(Components.AjaxFiltersProComponent);
        }
    }
}
