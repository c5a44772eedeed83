/*
 * Renders the storefront filter widget for a widget zone. InvokeAsync shows it only when the zone
 * matches the configured one, the Pro and base filter settings are both enabled, and the base
 * filters widget is active. It then checks, according to the UI mode, that there are categories
 * (minus excluded ids), manufacturers, or both to filter, and returns empty content otherwise.
 * GetSearchWidgetViewAsync builds the model from the configured specification attributes in their
 * configured order, with localized names, and renders the Pro view.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Nop.Core.Domain.Cms;
using Nop.Services.Catalog;
using Nop.Web.Framework.Components;
using ObneRia.Nop.Core;
using ObneRia.Nop.Core.Helpers;
using ObneRia.Nop.Framework.Components;
using ObneRia.Nop.Plugins.AjaxFilters.Domain;
using ObneRia.Nop.Plugins.AjaxFilters.Pro.Domain.Settings;
using ObneRia.Nop.Plugins.AjaxFilters.Pro.Extensions;
using ObneRia.Nop.Plugins.AjaxFilters.Pro.Infrastructure.Constants;
using ObneRia.Nop.Plugins.AjaxFilters.Pro.Models;

namespace ObneRia.Nop.Plugins.AjaxFilters.Pro.Components
{
    /// <summary>
    /// The component is invoked by this name rather than by its class name.
    /// </summary>
    [ViewComponent(Name = "NopAjaxFiltersPro")]
    public class AjaxFiltersProComponent : BasenorveRiaComponent
    {
        #region Fields

        private readonly ICategoryService _categoryService;
        private readonly IConvertToDictionaryHelper _convertToDictionaryHelper;
        private readonly IManufacturerService _manufacturerService;
        private readonly ISpecificationAttributeService _specificationAttributeService;
        private readonly NopAjaxFiltersSettings _nopAjaxFiltersSettings;
        private readonly NopAjaxFiltersProSettings _nopAjaxFiltersProSettings;
        private readonly WidgetSettings _widgetSettings;

        #endregion

        #region Ctor

        public AjaxFiltersProComponent(ICategoryService categoryService,
            IConvertToDictionaryHelper convertToDictionaryHelper,
            IManufacturerService manufacturerService,
            ISpecificationAttributeService specificationAttributeService,
            NopAjaxFiltersSettings nopAjaxFiltersSettings,
            NopAjaxFiltersProSettings nopAjaxFiltersProSettings,
            WidgetSettings widgetSettings
            )
        {
            this._nopAjaxFiltersSettings = nopAjaxFiltersSettings;
            this._nopAjaxFiltersProSettings = nopAjaxFiltersProSettings;
            this._widgetSettings = widgetSettings;
            this._categoryService = categoryService;
            this._convertToDictionaryHelper = convertToDictionaryHelper;
            this._manufacturerService = manufacturerService;
            this._specificationAttributeService = specificationAttributeService;
        }

        #endregion

        #region Methods

        public async Task<IViewComponentResult> InvokeAsync(string widgetZone)
        {
            // All four conditions must hold. The zone check is exact, case-sensitive string
            // equality, so a zone name that differs only in case renders nothing.
            if (this._nopAjaxFiltersProSettings.WidgetZone == widgetZone
                && this._nopAjaxFiltersProSettings.EnableAjaxFiltersPro
                && this._nopAjaxFiltersSettings.EnableAjaxFilters
                && this._widgetSettings.ActiveWidgetSystemNames.Contains("ObneRia.Nop.Plugins.AjaxFilters"))
            {
                var categoriesWithoutFiltersIds = this._nopAjaxFiltersSettings.CategoriesWithoutFilters;
                // Example: "3, 7,,12" splits to "3", " 7", "12" with the empty entry dropped, and
                // trimming gives "3", "7", "12". Ids are compared as strings below, so an entry
                // such as "07" never matches category 7.
                var excludedCategoryIds = categoriesWithoutFiltersIds.Split(",", StringSplitOptions.RemoveEmptyEntries);
                excludedCategoryIds = excludedCategoryIds.Select(x => x.Trim()).ToArray();

                switch (this._nopAjaxFiltersProSettings.UIMode)
                {
                    case Domain.Enums.NopAjaxFiltersProUIMode.CategoryAndManufacturer:
                    case Domain.Enums.NopAjaxFiltersProUIMode.CategorySubcategoryAndManufacturer:
                        // The Where is deferred, so the exclusion runs when Any() is evaluated.
                        var categories = (await this._categoryService.GetAllCategoriesAsync()).Where(x => !excludedCategoryIds.Contains(x.Id.ToString()));

                        var manufacturers = await this._manufacturerService.GetAllManufacturersAsync();

                        // The combined modes hide the widget only when both lists are empty; a
                        // single non-empty source is enough to show it.
                        if (!categories.Any() && !manufacturers.Any())
                        {
                            return this.Content(string.Empty);
                        }

                        break;
                    case Domain.Enums.NopAjaxFiltersProUIMode.CategoryOnly:
                    case Domain.Enums.NopAjaxFiltersProUIMode.CategoryAndSubcategory:
                        // For category-only modes, manufacturers are not consulted at all.
                        var filteredCategories = (await this._categoryService.GetAllCategoriesAsync()).Where(x => !excludedCategoryIds.Contains(x.Id.ToString()));
                        if (!filteredCategories.Any())
                        {
                            return this.Content(string.Empty);
                        }

                        break;
                    case Domain.Enums.NopAjaxFiltersProUIMode.ManufacturerOnly:
                        // No exclusion list applies to manufacturers, so any manufacturer at all
                        // keeps the widget visible.
                        var allManufacturers = await this._manufacturerService.GetAllManufacturersAsync();
                        if (!allManufacturers.Any())
                        {
                            return this.Content(string.Empty);
                        }

                        break;
                }

                // A UIMode value that matches no case skips every emptiness check and still
                // renders the view.
                return await this.GetSearchWidgetViewAsync();
            }
            else
            {
                return this.Content(string.Empty);
            }
        }

        private async Task<IViewComponentResult> GetSearchWidgetViewAsync()
        {
            var specificationAttributeIds = this._nopAjaxFiltersProSettings.ActiveSpecificationAttributes;

            // The helper yields an int-to-int dictionary sorted by value, and only the keys
            // (attribute ids) are kept. For example, entries 5→2 and 9→1 give the id array [9, 5].
            var specificationAttributesOrderByPosition = this._convertToDictionaryHelper
                .CreateDictionaryFromSemicolonSeparatedPairsSortedByValue<int, int>(specificationAttributeIds).Select(x => x.Key).ToArray();

            var entities = this._specificationAttributeService.GetSpecificationAttributeByIds(specificationAttributesOrderByPosition);
            // The service result is reordered to match the id array, so the view lists attributes
            // in the configured order rather than the order the service returns.
            var sortedEntities = entities.SortAs(specificationAttributesOrderByPosition);

            // Each name is localized by an awaited call in sequence, and the results are collected
            // into a list in the same order.
            var specifications = await sortedEntities.SelectAwait(async x => new BaseNopAjaxFiltersProModel
            {
                Id = x.Id,
                    Name = await this.LocalizationService.GetLocalizedAsync(x, y => y.Name)
            }).ToListAsync();

            // Only specifications and the UI mode reach the view; the categories and manufacturers
            // loaded during the checks are not passed on.
            var model = new NopAjaxFiltersProPublicModel
            {
                Specifications = specifications,
                UIMode = this._nopAjaxFiltersProSettings.UIMode
            };

            return View(Views.NopFiltersPro, model);
        }

        #endregion
    }
}
