/*
 * Holds the plugin's stored configuration: an on/off switch, the widget zone, a top-level-only
 * category flag, the UI mode and a list of specification attribute names.
 */
using Nop.Core.Configuration;
using ObneRia.Nop.Plugins.AjaxFilters.Pro.Domain.Enums;
using System.Collections.Generic;

namespace ObneRia.Nop.Plugins.AjaxFilters.Pro.Domain.Settings
{
    public class NopAjaxFiltersProSettings : ISettings
    {
        public NopAjaxFiltersProSettings()
        {
            // Starts as an empty list, so callers can add names without a null check.
            ActiveSpecificationAttributes = new List<string>();
        }

        public bool EnableAjaxFiltersPro { get; set; }

        public string WidgetZone { get; set; }

        public bool ShowTopLevelCategoriesOnly { get; set; }

        public NopAjaxFiltersProUIMode UIMode { get; set; }

        public List<string> ActiveSpecificationAttributes { get; set; }
    }
}
