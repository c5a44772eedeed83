/*
 * A filter entry: the id and name of an entity plus a total count.
 */
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.AjaxFilters.Pro.Models
{
    public record BaseNopAjaxFiltersProModel : BaseNopModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int TotalCount { get; set; }
    }
}
