/*
 * Answers the search-page AJAX calls that fill the category, manufacturer and specification
 * drop-downs, and turns the submitted choices into a redirect to a catalog page. Each POST action
 * gathers the current store, language or customer roles, asks the product search service for
 * matching products, and returns a JSON list of id and name pairs whose first entry usually
 * carries a product total. Search records the chosen filters in the query string builder and reads
 * them back as a hash fragment once the target URL is known, so those two calls must run in that
 * order. The GET overloads return empty results.
 */
namespace ObneRia.Nop.Plugins.AjaxFilters.Pro.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;
    using global::Nop.Core;
    using global::Nop.Core.Caching;
    using global::Nop.Core.Domain.Catalog;
    using global::Nop.Core.Domain.Localization;
    using global::Nop.Services.Catalog;
    using global::Nop.Services.Localization;
    using global::Nop.Services.Seo;
    using ObneRia.Nop.Framework.Controllers;
    using ObneRia.Nop.Services.Catalog;
    using ObneRia.Nop.Services.Catalog.DTO;
    using ObneRia.Nop.Plugins.AjaxFilters.Domain;
    using ObneRia.Nop.Plugins.AjaxFilters.Domain.Enums;
    using ObneRia.Nop.Plugins.AjaxFilters.Models.ManufacturerFilter;
    using ObneRia.Nop.Plugins.AjaxFilters.Models.SpecificationFilter;
    using ObneRia.Nop.Plugins.AjaxFilters.QueryStringManipulation;
    using ObneRia.Nop.Plugins.AjaxFilters.Services;
    using ObneRia.Nop.Plugins.AjaxFilters.Pro.Domain.Settings;
    using ObneRia.Nop.Plugins.AjaxFilters.Pro.Extensions;
    using ObneRia.Nop.Plugins.AjaxFilters.Pro.Models;
    using CacheKeys = ObneRia.Nop.Plugins.AjaxFilters.Pro.Infrastructure.Constants.CacheKeys;

    public class AjaxFiltersProSearchController : Base7SpikesPublicController
    {
        private readonly ICategoryService _categoryService;
        private readonly ICategoryService7Spikes _categoryService7Spikes;
        private readonly ILocalizationService _localizationService;
        private readonly IManufacturerService _manufacturerService;
        private readonly IProductServiceNopAjaxFilters _productServiceNopAjaxFilters;
        /// <summary>
        /// The builder keeps state between calls: Search loads filter data with
        /// SetDataForQueryString and later reads the hash text with GetQueryString, so the first
        /// call must come before the second.
        /// </summary>
        private readonly IQueryStringBuilder _queryStringBuilder;
        private readonly ISpecificationAttributeService _specificationAttributeService;
        private readonly ISpecificationAttributeService7Spikes _specificationAttributeService7Spikes;
        private readonly IStoreContext _storeContext;
        private readonly IStaticCacheManager _staticCacheManager;
        private readonly IWorkContext _workContext;
        private readonly NopAjaxFiltersSettings _nopAjaxFiltersSettings;
        private readonly NopAjaxFiltersProSettings _nopAjaxFiltersProSettings;
        private readonly CatalogSettings _catalogSettings;
        private readonly LocalizationSettings _localizationSettings;

        public AjaxFiltersProSearchController(ICategoryService categoryService,
            ICategoryService7Spikes categoryService7Spikes,
            ILocalizationService localizationService,
            IManufacturerService manufacturerService,
            IProductServiceNopAjaxFilters productServiceNopAjaxFilters,
            IQueryStringBuilder queryStringBuilder,
            ISpecificationAttributeService specificationAttributeService,
            ISpecificationAttributeService7Spikes specificationAttributeService7Spikes,
            IStoreContext storeContext,
            IStaticCacheManager staticCacheManager,
            IWorkContext workContext,
            NopAjaxFiltersSettings nopAjaxFiltersSettings,
            NopAjaxFiltersProSettings nopAjaxFiltersProSettings,
            CatalogSettings catalogSettings,
            LocalizationSettings localizationSettings)
        {
            this._categoryService = categoryService;
            this._categoryService7Spikes = categoryService7Spikes;
            this._localizationService = localizationService;
            this._manufacturerService = manufacturerService;
            this._productServiceNopAjaxFilters = productServiceNopAjaxFilters;
            this._queryStringBuilder = queryStringBuilder;
            this._specificationAttributeService = specificationAttributeService;
            this._specificationAttributeService7Spikes = specificationAttributeService7Spikes;
            this._storeContext = storeContext;
            this._staticCacheManager = staticCacheManager;
            this._workContext = workContext;
            this._nopAjaxFiltersSettings = nopAjaxFiltersSettings;
            this._nopAjaxFiltersProSettings = nopAjaxFiltersProSettings;
            this._catalogSettings = catalogSettings;
            this._localizationSettings = localizationSettings;
        }

        #region Categories
        [HttpGet]
        public ActionResult GetCategories()
        {
            // A GET request gets an empty response; the list is only built by the POST overload
            // below.
            return new EmptyResult();
        }

        [HttpPost]
        public async Task<ActionResult> GetCategories(int parentCategoryId = 0)
        {
            // Customer role ids go into the cache key, so customers with different role sets get
            // separately cached category lists.
            var currentCustomer = await this._workContext.GetCurrentCustomerAsync();
            var customerRolesIds = await this.CustomerService.GetCustomerRoleIdsAsync(currentCustomer, false);

            var workingLanguageId = (await _workContext.GetWorkingLanguageAsync()).Id;
            var storeId = (await this._storeContext.GetCurrentStoreAsync()).Id;
            // The key combines roles, language, store and parent id, so each combination is cached
            // on its own. For example, parent 0 and parent 7 in the same store and language are
            // separate entries.
            var cacheKey = this.StaticCacheManager.PrepareKeyForDefaultCache(CacheKeys.AjaxFiltersProCategoriesCacheKey,
                customerRolesIds, workingLanguageId, storeId, parentCategoryId);

            var model = await this._staticCacheManager.GetAsync(cacheKey, async () =>
            {
                var excludedCategories = this._nopAjaxFiltersSettings.CategoriesWithoutFilters;
                // The setting is a comma list such as "12, 15". RemoveEmptyEntries drops blanks
                // from trailing or doubled commas, and the trim below removes the spaces, giving
                // "12" and "15".
                var excludedCategoryIds = excludedCategories.Split(',', StringSplitOptions.RemoveEmptyEntries);
                excludedCategoryIds = excludedCategoryIds.Select(x => x.Trim()).ToArray();

                IList<BaseNopAjaxFiltersProModel> defaultModels;

                // Children of one parent are listed when only top-level categories are wanted
                // (parent 0 then means the top level) or when a parent is given. Otherwise the
                // whole store tree is flattened below.
                if (this._nopAjaxFiltersProSettings.ShowTopLevelCategoriesOnly || parentCategoryId > 0)
                {
                    var categories = await this._categoryService7Spikes.GetCategoriesByParentCategoryIdAsync(parentCategoryId, false, false);

                    // The ids are compared as text with Id.ToString(), so an entry is only
                    // excluded when it is written as a plain decimal id.
                    if (excludedCategoryIds.Length != 0)
                    {
                        categories = categories.Where(x => !excludedCategoryIds.Contains(x.Id.ToString())).ToList();
                    }

                    // Ordering by parent first and then by display order keeps siblings together
                    // in their configured order.
                    categories = categories
                        .OrderBy(c => c.ParentCategoryId)
                        .ThenBy(c => c.DisplayOrder).ToList();

                    defaultModels = await categories.SelectAwait(async c => new BaseNopAjaxFiltersProModel()
                    {
                        Id = c.Id,
                        Name = await this._localizationService.GetLocalizedAsync(c, x => x.Name)
                    }).ToListAsync();
                }
                else
                {
                    // The flat list names each category by its formatted breadcrumb joined with
                    // ">>", so nested categories that share a name can still be told apart.
                    // Contains on an empty exclusion array matches nothing, so no length check is
                    // needed here.
                    defaultModels = await (await this._categoryService.GetAllCategoriesAsync(storeId, false))
                        .Where(x => !excludedCategoryIds.Contains(x.Id.ToString()))
                        .SelectAwait(async c => new BaseNopAjaxFiltersProModel()
                        {
                            Id = c.Id,
                            Name = await this._categoryService.GetFormattedBreadCrumbAsync(c, null, ">>", workingLanguageId)
                        }).ToListAsync();
                }

                // The "all available" entry is only added when a parent was given. Its TotalCount
                // is the number of child categories counted before the insert: three children give
                // TotalCount 3 and four entries in all.
                if (parentCategoryId > 0)
                {
                    defaultModels.Insert(0, new BaseNopAjaxFiltersProModel()
                    {
                        Id = 0,
                        Name = await this._localizationService.GetResourceAsync("ObneRia.NopAjaxFiltersPro.Client.AllAvailable"),
                        TotalCount = defaultModels.Count
                    });
                }

                return defaultModels;
            });

            return Json(model);
        }
        #endregion

        #region Manufacturers
        /// <summary>
        /// A GET request gets an empty response; the manufacturer list comes only from the POST
        /// overload.
        /// </summary>
        [HttpGet]
        public ActionResult GetManufacturers()
        {
            return new EmptyResult();
        }

        [HttpPost]
        public async Task<ActionResult> GetManufacturers(int categoryId = 0)
        {
            // With no category the id list stays empty and is passed to the search as it is.
            var categoryIds = new List<int>();
            if (categoryId > 0)
            {
                var category = await this._categoryService.GetCategoryByIdAsync(categoryId);
                categoryIds.Add(category.Id);

                // When the catalog shows products from subcategories, their ids are added, so
                // manufacturers of products in child categories are also offered.
                if (this._catalogSettings.ShowProductsFromSubcategories)
                {
                    var subCategoryIds = await this._categoryService7Spikes.GetCategoryIdsByParentCategoryAsync(category.Id, false);
                    categoryIds.AddRange(subCategoryIds);
                }
            }

            var store = await this._storeContext.GetCurrentStoreAsync();
            // From this search only the collected manufacturer ids and the paged list's total
            // count are used below.
            var resultData = await this._productServiceNopAjaxFilters.SearchProductsAsync(categoryIds, null, null, null, null,
                0, 1, 0, 0, store.Id, null, null, null, 0, null, false, false, false, 0,
                ProductSortingEnum.Position, false, false, false);

            IList<Manufacturer> manufacturers = new List<Manufacturer>();
            // Manufacturers are only loaded when the search returned at least one manufacturer id;
            // otherwise the list stays empty.
            if (resultData.ManufacturerIds != null
                && resultData.ManufacturerIds.Any())
            {
                manufacturers = this._manufacturerService.GetManufacturersByIds(resultData.ManufacturerIds.ToArray());
            }

            IList<BaseNopAjaxFiltersProModel> models = new List<BaseNopAjaxFiltersProModel>();

            // With a category chosen, the list opens with an "all available" entry that carries
            // the category's product total.
            if (categoryId != 0)
            {
                models.Add(new BaseNopAjaxFiltersProModel()
                {
                    Id = 0,
                    Name = await this._localizationService.GetResourceAsync("ObneRia.NopAjaxFiltersPro.Client.AllAvailable"),
                    TotalCount = resultData.ProductsPagedList.TotalCount
                });
            }

            foreach (var man in manufacturers)
            {
                models.Add(new BaseNopAjaxFiltersProModel()
                {
                    Id = man.Id,
                    Name = await this._localizationService.GetLocalizedAsync(man, x => x.Name)
                });
            }

            // Without a category there is no "all available" entry, so the product total is
            // written onto the first manufacturer instead. An empty list is left unchanged.
            if (categoryId == 0 && models.Count > 0)
            {
                models[0].TotalCount = resultData.ProductsPagedList.TotalCount;
            }

            return Json(models);
        }
        #endregion

        #region Specifications
        /// <summary>
        /// A GET request gets an empty response; only the POST overload returns specification
        /// options.
        /// </summary>
        [HttpGet]
        public ActionResult GetSpecification()
        {
            return new EmptyResult();
        }

        [HttpPost]
        public async Task<ActionResult> GetSpecification(int specificationId = 0, int categoryId = 0,
            int manufacturerId = 0, IList<int> selectedSpecificationIds = null)
        {
            var selectedSpecIds = new List<int>();
            // Zero ids are dropped. For example, [0, 4, 9] becomes [4, 9], and [0] leaves nothing,
            // so no specification filter is applied.
            if (selectedSpecificationIds != null && selectedSpecificationIds.Count > 0)
            {
                // We need to skip 0 values
                foreach (var selectedSpecIdOption in selectedSpecificationIds)
                {
                    if (selectedSpecIdOption != 0)
                    {
                        selectedSpecIds.Add(selectedSpecIdOption);
                    }
                }
            }
            var specificationFilterModelData = new SpecificationFilterModelDTO();
            if (selectedSpecIds.Count > 0)
            {
                // All selected option ids go into one filter under the requested specification id.
                specificationFilterModelData.SpecificationFilterDTOs.Add(new SpecificationFilterDTO()
                {
                    Id = specificationId,
                    SelectedFilterIds = selectedSpecIds
                });
            }

            var manufacturerFilterModelData = new ManufacturerFilterModelDTO();
            // A manufacturer is only sent as a filter when a category is also chosen. A
            // manufacturer on its own is passed as a separate search argument below, so the two
            // paths never apply together.
            if (manufacturerId > 0 && categoryId > 0)
            {
                manufacturerFilterModelData.SelectedFilterIds.Add(manufacturerId);
            }

            var categoryIds = new List<int>();
            if (categoryId > 0)
            {
                var category = await this._categoryService.GetCategoryByIdAsync(categoryId);

                categoryIds.Add(category.Id);

                if (this._catalogSettings.ShowProductsFromSubcategories)
                {
                    var subCategoryIds = await this._categoryService7Spikes.GetCategoryIdsByParentCategoryAsync(category.Id, false);
                    categoryIds.AddRange(subCategoryIds);
                }
            }

            // For example, manufacturer 5 with category 0 sends 5 here and leaves the manufacturer
            // filter empty, while manufacturer 5 with category 3 sends 0 here and puts 5 in the
            // filter.
            var manufacturerIdForSpecificationFiltering = 0;
            if (manufacturerId > 0 && categoryId == 0)
            {
                manufacturerIdForSpecificationFiltering = manufacturerId;
            }

            var store = await this._storeContext.GetCurrentStoreAsync();
            var resultData = await this._productServiceNopAjaxFilters.SearchProductsAsync(categoryIds,
                specificationFilterModelData, null, manufacturerFilterModelData, null,
                0, 1, manufacturerIdForSpecificationFiltering, 0, store.Id, null, null, null, 0, null, false, false, false, 0,
                ProductSortingEnum.Position, false, false, false);

            IList<BaseNopAjaxFiltersProModel> models = new List<BaseNopAjaxFiltersProModel>();

            // The "all available" entry always comes first and carries the total of products that
            // match the current selection.
            models.Add(new BaseNopAjaxFiltersProModel()
            {
                Id = 0,
                Name = await this._localizationService.GetResourceAsync("ObneRia.NopAjaxFiltersPro.Client.AllAvailable"),
                TotalCount = resultData.ProductsPagedList.TotalCount
            });

            // Specification id 0 means no attribute is being listed, so only the total entry is
            // returned.
            if (specificationId == 0)
            {
                return Json(models);
            }


            // Only options that both belong to the requested specification and occur among the
            // products found are loaded, so an option that would match no product is not offered.
            var specificationOptions = await this._specificationAttributeService7Spikes.GetSpecificationAttributeOptionsByIdsAndSpecificationIdAsync(resultData.SpecificationOptionIds.ToArray(), specificationId);

            if (specificationOptions != null && specificationOptions.Count > 0)
            {
                // The options are sorted by their configured display order before being added
                // after the total entry.
                specificationOptions = specificationOptions.OrderBy(x => x.DisplayOrder).ToList();
                foreach (var option in specificationOptions)
                {
                    models.Add(new BaseNopAjaxFiltersProModel()
                    {
                        Id = option.Id,
                        Name = await this._localizationService.GetLocalizedAsync(option, x => x.Name)
                    });
                }
            }

            return Json(models);
        }
        #endregion

        #region Search page submit action
        /// <summary>
        /// A GET request gets an empty response; the form is handled only by the POST overload.
        /// </summary>
        [HttpGet]
        public ActionResult Search()
        {
            return new EmptyResult();
        }

        [HttpPost]
        public async Task<ActionResult> Search(int categoryId = 0, int subCategoryId = 0, int manufacturerId = 0, params int[] specificationOptions)
        {
            // A chosen subcategory replaces the category, so the redirect and filters use the more
            // specific one.
            if (subCategoryId > 0)
            {
                categoryId = subCategoryId;
            }

            // If the category and the manufacturer are 0 redirect to the home page, because we can't load
            // any kind of products.
            if (categoryId == 0 && manufacturerId == 0)
            {
                return RedirectToRoute("HomePage");
            }

            var specificationFilterModel7Spikes = new SpecificationFilterModel7Spikes();
            var hasOneOption = false;

            if (specificationOptions != null)
            {
                // Zero values are placeholders for unselected drop-downs and are skipped. Any
                // non-zero option adds a checked filter and marks that the URL needs a hash
                // fragment.
                foreach (var specificationOption in specificationOptions)
                {
                    if (specificationOption != 0)
                    {
                        hasOneOption = true;
                        await this.PrepareSpecificationFilterModelAsync(specificationOption, specificationFilterModel7Spikes);
                    }
                }
            }

            var manufacturerFilterModel7Spikes = new ManufacturerFilterModel7Spikes();
            // As in GetSpecification, the manufacturer becomes a checked filter only alongside a
            // category. A manufacturer by itself becomes the redirect target below.
            if (manufacturerId > 0 && categoryId > 0)
            {
                this.PrepareManufacturerFilterModel(manufacturerId, manufacturerFilterModel7Spikes);
            }

            // This loads the builder that GetQueryString reads after the target URL is built.
            this._queryStringBuilder.SetDataForQueryString(specificationFilterModel7Spikes, null,
                manufacturerFilterModel7Spikes, null, null, null, null, null);

            string url;
            // With only a manufacturer the redirect goes to that manufacturer's page; in every
            // other case categoryId is non-zero and the category page is used.
            if (manufacturerId > 0 && categoryId == 0)
            {
                var manufacturer = await this._manufacturerService.GetManufacturerByIdAsync(manufacturerId);
                url = this.Url.RouteUrl("Manufacturer", new { SeName = await base.UrlRecordService.GetSeNameAsync(manufacturer) });
            }
            else
            {
                var category = await this._categoryService.GetCategoryByIdAsync(categoryId);
                url = this.Url.RouteUrl("Category", new { SeName = await base.UrlRecordService.GetSeNameAsync(category) });
            }

            string hashQuery = this._queryStringBuilder.GetQueryString(true);
            
            // With language codes in URLs enabled, a generated URL that has no language segment
            // gets the working language's code.
            if (this._localizationSettings.SeoFriendlyUrlsForLanguagesEnabled)
            {
                string applicationPath = this.HttpContext.Request.PathBase;
                if (!(await url.IsLocalizedUrlAsync(applicationPath, true)).Item1)
                {
                    // The application base path is removed first so the language code goes right
                    // after it. It is then added back in front of the result.
                    new PathString(url).StartsWithSegments(applicationPath, out var path);
                    url = path.Value.AddLanguageSeoCodeToUrl(applicationPath, false,
                        await this._workContext.GetWorkingLanguageAsync());
                    url = applicationPath + url;
                }
            }
            
            // && binds tighter than ||, so the fragment is appended when a manufacturer and a
            // category are both chosen, or when any specification option was chosen. A bare
            // category or manufacturer page gets no fragment.
            if (manufacturerId > 0 && categoryId > 0 || hasOneOption)
            {
                url = url + "#/" + hashQuery;
            }

            // LocalRedirect only accepts local URLs, which the route-generated paths above are.
            return LocalRedirect(url);
        }

        /// <summary>
        /// Adds the manufacturer as a single checked item, which the query string builder then
        /// writes into the hash fragment.
        /// </summary>
        private void PrepareManufacturerFilterModel(int manufacturerId, ManufacturerFilterModel7Spikes manufacturerFilterModel7Spikes)
        {
            var manufacturerFilterItem = new ManufacturerFilterItem()
            {
                Id = manufacturerId,
                FilterItemState = FilterItemState.Checked
            };
            manufacturerFilterModel7Spikes.ManufacturerFilterItems.Add(manufacturerFilterItem);
        }

        /// <summary>
        /// The option is loaded to find its specification attribute, because filter groups are
        /// keyed by attribute id while the form sends only option ids. Each call adds its own
        /// group, so two options of one attribute give two groups with the same id.
        /// </summary>
        private async Task PrepareSpecificationFilterModelAsync(int specificationOption, SpecificationFilterModel7Spikes specificationFilterModel7Spikes)
        {
            var specOption = await this._specificationAttributeService.GetSpecificationAttributeOptionByIdAsync(specificationOption);

            var specificationFilterItem = new SpecificationFilterItem()
            {
                Id = specOption.Id,
                FilterItemState = FilterItemState.Checked
            };

            var specificationFilterGroup = new SpecificationFilterGroup()
            {
                Id = specOption.SpecificationAttributeId,
                FilterItems = new List<SpecificationFilterItem>() { specificationFilterItem }
            };

            specificationFilterModel7Spikes.SpecificationFilterGroups.Add(specificationFilterGroup);
        }
        #endregion
    }
}
