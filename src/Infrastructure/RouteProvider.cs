/*
 * Configures the base route provider with the plugin system name and a fixed true flag; the base
 * class acts on both.
 */
using ObneRia.Nop.Framework.Routing;
using ObneRia.Nop.Plugins.AjaxFilters.Pro.Infrastructure.Constants;

namespace ObneRia.Nop.Plugins.AjaxFilters.Pro.Infrastructure
{
    public class RouteProvider : BaseRouteProvider
    {
        public RouteProvider() : base(true)
        {
        }

        protected override string PluginSystemName => Plugin.SystemName;
    }
}
