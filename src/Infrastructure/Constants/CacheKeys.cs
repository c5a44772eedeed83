/*
 * Defines the category cache key, whose four placeholders are filled per lookup, and the prefix
 * that both the key and its invalidation share.
 */
using Nop.Core.Caching;

namespace ObneRia.Nop.Plugins.AjaxFilters.Pro.Infrastructure.Constants
{
    public static class CacheKeys
    {
        public static CacheKey AjaxFiltersProCategoriesCacheKey =>
            new CacheKey(AjaxFiltersProCategoriesCachePattern + "{0}-{1}-{2}-{3}", AjaxFiltersProCategoriesCachePattern);

        public static readonly string AjaxFiltersProCategoriesCachePattern = "nop.pres.nop.ajax.filters.pro.categories.";
    }
}
