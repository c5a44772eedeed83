/*
 * Keeps the view name NopFiltersPro in one shared constant.
 */
namespace ObneRia.Nop.Plugins.AjaxFilters.Pro.Infrastructure.Constants
{
    public class Views
    {
        public const string NopFiltersPro = "NopFiltersPro";
    }
}
