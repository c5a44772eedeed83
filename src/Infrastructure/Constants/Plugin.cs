/*
 * Constants that identify the plugin to the framework base classes: its admin submenu, localized
 * menu resource, system name, store link and trial flag.
 */
using System.Collections.Generic;
using ObneRia.Nop.Framework.Plugin;

namespace ObneRia.Nop.Plugins.AjaxFilters.Pro.Infrastructure.Constants
{
    public class Plugin
    {
        /// <summary>
        /// Expression-bodied, so each access builds a new list, and a caller that changes it
        /// affects no one else.
        /// </summary>
        public static List<MenuItemnorveRia> MenuItems => new List<MenuItemnorveRia>
        {
            new MenuItemnorveRia()
            {
                SubMenuName = "ObneRia.NopAjaxFiltersPro.Admin.Submenus.Settings",
                SubMenuRelativePath = "AjaxFiltersProAdmin/Settings"
            },
        };

        public static bool IsTrialVersion => false;

        public const string UrlInStore = "http://www.plugin-store.example/ajax-filters-pro-plugin-for-nopcommerce";
        /// <summary>
        /// The widget settings store this value.
        /// </summary>
        public const string SystemName = "ObneRia.Nop.Plugins.AjaxFilters.Pro";
        public const string Name = "Nop Ajax Filters Pro";
        public const string ResourceName = "ObneRia.Plugins.AjaxFiltersPro.Admin.Menu.MenuName";

        /// <summary>
        /// Same value as SystemName, so the plugin folder is named after the system name.
        /// </summary>
        public const string FolderName = SystemName;
    }
}
