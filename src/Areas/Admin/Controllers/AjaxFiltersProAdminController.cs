using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Core;
using Nop.Services.Configuration;
using Nop.Web.Framework.Infrastructure;
using ObneRia.Nop.Plugins.AjaxFilters.Pro.Areas.Admin.Extensions;
using ObneRia.Nop.Plugins.AjaxFilters.Pro.Areas.Admin.Models;
using ObneRia.Nop.Plugins.AjaxFilters.Pro.Domain.Enums;
using ObneRia.Nop.Plugins.AjaxFilters.Pro.Domain.Settings;
using ObneRia.Nop.Plugins.AjaxFilters.Pro.Infrastructure.Constants;

namespace ObneRia.Nop.Plugins.AjaxFilters.Pro.Areas.Admin.Controllers
{
    [Area("Admin")]
    public class AjaxFiltersProAdminController : Controller
    {
        #region Fields

        private readonly ISettingService _settingService;
        private readonly IStoreContext _storeContext;

        #endregion

        #region Ctor

        public AjaxFiltersProAdminController(ISettingService settingService, IStoreContext storeContext)
        {
            this._settingService = settingService;
            this._storeContext = storeContext;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the settings of the active store scope. Above scope 0, each override box tells
        /// whether that store holds a value of its own.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> Settings()
        {
            var storeScope = await this._storeContext.GetActiveStoreScopeConfigurationAsync();
            var settings = (NopAjaxFiltersProSettings)await this._settingService.LoadSettingAsync(typeof(NopAjaxFiltersProSettings), storeScope);

            var model = settings.ToModel();
            model.ActiveStoreScopeConfiguration = storeScope;
            model.IsTrialVersion = Plugin.IsTrialVersion;
            model.AvailableUiModes = new SelectList(Enum.GetValues<NopAjaxFiltersProUIMode>(), settings.UIMode);
            model.SupportedWidgetZones = new SelectList(PublicWidgetZones.All, settings.WidgetZone);

            if (storeScope > 0)
            {
                model.EnableAjaxFiltersPro_OverrideForStore = await this._settingService.SettingExistsAsync(settings, x => x.EnableAjaxFiltersPro, storeScope);
                model.WidgetZone_OverrideForStore = await this._settingService.SettingExistsAsync(settings, x => x.WidgetZone, storeScope);
                model.UIMode_OverrideForStore = await this._settingService.SettingExistsAsync(settings, x => x.UIMode, storeScope);
                model.ShowTopLevelCategoriesOnly_OverrideForStore = await this._settingService.SettingExistsAsync(settings, x => x.ShowTopLevelCategoriesOnly, storeScope);
            }

            return View(model);
        }

        /// <summary>
        /// Saves the four form values for the active store scope: for scope 0, or where its
        /// override box is ticked, as that scope's value; else the store's own value is removed, so
        /// that the shared one applies. ActiveSpecificationAttributes is not on the form and keeps
        /// its stored value.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Settings(NopAjaxFiltersProSettingsModel model)
        {
            var storeScope = await this._storeContext.GetActiveStoreScopeConfigurationAsync();
            var settings = model.ToEntity();

            await this._settingService.SaveSettingOverridablePerStoreAsync(settings, x => x.EnableAjaxFiltersPro, model.EnableAjaxFiltersPro_OverrideForStore, storeScope);
            await this._settingService.SaveSettingOverridablePerStoreAsync(settings, x => x.WidgetZone, model.WidgetZone_OverrideForStore, storeScope);
            await this._settingService.SaveSettingOverridablePerStoreAsync(settings, x => x.UIMode, model.UIMode_OverrideForStore, storeScope);
            await this._settingService.SaveSettingOverridablePerStoreAsync(settings, x => x.ShowTopLevelCategoriesOnly, model.ShowTopLevelCategoriesOnly_OverrideForStore, storeScope);

            return RedirectToAction(nameof(Settings));
        }

        #endregion
    }
}
