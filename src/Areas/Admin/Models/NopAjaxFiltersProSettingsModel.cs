/*
 * Holds the admin form's values for the plugin settings. Each editable setting carries a
 * display-name resource key and a paired _OverrideForStore flag. The model also holds the store
 * scope the form is editing and the option lists used to render the drop-downs.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Mvc.ModelBinding;
using Nop.Web.Framework.Models;
using ObneRia.Nop.Plugins.AjaxFilters.Pro.Domain.Enums;

namespace ObneRia.Nop.Plugins.AjaxFilters.Pro.Areas.Admin.Models
{
    public class NopAjaxFiltersProSettingsModel
    {
        public int ActiveStoreScopeConfiguration { get; set; }

        public bool IsTrialVersion { get; set; }

        [NopResourceDisplayName("ObneRia.NopAjaxFiltersPro.Admin.Settings.EnableAjaxFiltersPro")]
        public bool EnableAjaxFiltersPro { get; set; }
        public bool EnableAjaxFiltersPro_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.NopAjaxFiltersPro.Admin.Settings.WidgetZone")]
        public string WidgetZone { get; set; }
        public bool WidgetZone_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.NopAjaxFiltersPro.Admin.Settings.UIMode")]
        public NopAjaxFiltersProUIMode UIMode { get; set; }
        /// <summary>
        /// These are the choices for the UIMode drop-down; the selected value is posted back
        /// through UIMode, not through this list.
        /// </summary>
        public SelectList AvailableUiModes { get; set; }
        public bool UIMode_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.NopAjaxFiltersPro.Admin.Settings.ShowTopLevelCategoriesOnly")]
        public bool ShowTopLevelCategoriesOnly { get; set; }
        public bool ShowTopLevelCategoriesOnly_OverrideForStore { get; set; }

        /// <summary>
        /// These are the choices for the WidgetZone field, which stores the chosen zone name as a
        /// plain string.
        /// </summary>
        public SelectList SupportedWidgetZones { get; set; }
    }
}
