/*
 * View model for the filter widget, holding the configured UI mode and the specification entries
 * to show.
 */
using ObneRia.Nop.Plugins.AjaxFilters.Pro.Domain.Enums;
using Nop.Web.Framework.Models;
using System.Collections.Generic;

namespace ObneRia.Nop.Plugins.AjaxFilters.Pro.Models
{
    public record NopAjaxFiltersProPublicModel : BaseNopModel
    {
        public NopAjaxFiltersProPublicModel()
        {
            // Starts empty rather than null, so views can loop over it even when nothing is added.
            Specifications = new List<BaseNopAjaxFiltersProModel>();
        }

        public NopAjaxFiltersProUIMode UIMode { get; set; }

        public IList<BaseNopAjaxFiltersProModel> Specifications { get; set; }
    }
}
