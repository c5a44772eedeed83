using ObneRia.Nop.Framework.Routing;

namespace ObneRia.Nop.Plugins.AjaxFilters.Pro.Infrastructure
{
    public class RouteProvider : BaseRouteProvider
    {
        public RouteProvider() : base(true)
        {
        }

        /// <summary>
        /// Must equal Plugin.SystemName, which is repeated here as a literal.
        /// </summary>
        protected override string PluginSystemName => "ObneRia.Nop.Plugins.AjaxFilters.Pro";
    }
}
