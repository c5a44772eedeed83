// Replacement for the base filters plug-in that this one extends (ObneRia.Nop.Plugins.AjaxFilters):
// small and working, written from the plug-in's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Domain.Catalog;
using Nop.Data;
using ObneRia.Nop.Plugins.AjaxFilters.Domain.Enums;
using ObneRia.Nop.Plugins.AjaxFilters.Models.ManufacturerFilter;
using ObneRia.Nop.Plugins.AjaxFilters.Models.SpecificationFilter;
using ObneRia.Nop.Services.Catalog.DTO;

namespace ObneRia.Nop.Plugins.AjaxFilters.Domain
{
    public class NopAjaxFiltersSettings : ISettings
    {
        public bool EnableAjaxFilters { get; set; }

        /// <summary>
        /// Comma-separated ids of the categories that get no filters.
        /// </summary>
        public string CategoriesWithoutFilters { get; set; } = string.Empty;
    }
}

namespace ObneRia.Nop.Plugins.AjaxFilters.Domain.Enums
{
    public enum FilterItemState
    {
        Unchecked,
        Checked
    }

    public enum ProductSortingEnum
    {
        Position
    }
}

namespace ObneRia.Nop.Plugins.AjaxFilters.Models.SpecificationFilter
{
    public class SpecificationFilterModel7Spikes
    {
        public IList<SpecificationFilterGroup> SpecificationFilterGroups { get; set; } = new List<SpecificationFilterGroup>();
    }

    public class SpecificationFilterGroup
    {
        public int Id { get; set; }

        public IList<SpecificationFilterItem> FilterItems { get; set; } = new List<SpecificationFilterItem>();
    }

    public class SpecificationFilterItem
    {
        public int Id { get; set; }

        public FilterItemState FilterItemState { get; set; }
    }
}

namespace ObneRia.Nop.Plugins.AjaxFilters.Models.ManufacturerFilter
{
    public class ManufacturerFilterModel7Spikes
    {
        public IList<ManufacturerFilterItem> ManufacturerFilterItems { get; set; } = new List<ManufacturerFilterItem>();
    }

    public class ManufacturerFilterItem
    {
        public int Id { get; set; }

        public FilterItemState FilterItemState { get; set; }
    }
}

namespace ObneRia.Nop.Plugins.AjaxFilters.QueryStringManipulation
{
    public interface IQueryStringBuilder
    {
        void SetDataForQueryString(SpecificationFilterModel7Spikes specificationFilterModel, object unusedFilterModel,
            ManufacturerFilterModel7Spikes manufacturerFilterModel, params object[] unusedFilterModels);

        string GetQueryString(bool urlEncode);
    }

    /// <summary>
    /// Builds the query string that a category or manufacturer page reads its filters from:
    /// spec{attribute id}={checked option ids} for each attribute with a checked option, then
    /// manufacturers={checked manufacturer ids}, ids joined by commas. The filters that this
    /// replacement does not carry are passed as null and left out.
    /// </summary>
    public class QueryStringBuilder : IQueryStringBuilder
    {
        private SpecificationFilterModel7Spikes _specificationFilterModel;
        private ManufacturerFilterModel7Spikes _manufacturerFilterModel;

        public void SetDataForQueryString(SpecificationFilterModel7Spikes specificationFilterModel, object unusedFilterModel,
            ManufacturerFilterModel7Spikes manufacturerFilterModel, params object[] unusedFilterModels)
        {
            _specificationFilterModel = specificationFilterModel;
            _manufacturerFilterModel = manufacturerFilterModel;
        }

        public string GetQueryString(bool urlEncode)
        {
            var parameters = _specificationFilterModel.SpecificationFilterGroups
                .GroupBy(group => group.Id)
                .Select(group => (Name: $"spec{group.Key}", Ids: group.SelectMany(g => g.FilterItems)
                    .Where(item => item.FilterItemState == FilterItemState.Checked).Select(item => item.Id)))
                .Append((Name: "manufacturers", Ids: _manufacturerFilterModel.ManufacturerFilterItems
                    .Where(item => item.FilterItemState == FilterItemState.Checked).Select(item => item.Id)))
                .Where(parameter => parameter.Ids.Any())
                .Select(parameter => (parameter.Name, Value: string.Join(",", parameter.Ids)))
                .Select(parameter => $"{parameter.Name}={(urlEncode ? Uri.EscapeDataString(parameter.Value) : parameter.Value)}");

            return string.Join("&", parameters);
        }
    }
}

namespace ObneRia.Nop.Plugins.AjaxFilters.Services
{
    public class SearchProductsResult
    {
        public PagedList<Product> ProductsPagedList { get; set; }

        public IList<int> ManufacturerIds { get; set; }

        public IList<int> SpecificationOptionIds { get; set; }
    }

    public interface IProductServiceNopAjaxFilters
    {
        Task<SearchProductsResult> SearchProductsAsync(IList<int> categoryIds,
            SpecificationFilterModelDTO specificationFilterModelDTO, object argument3,
            ManufacturerFilterModelDTO manufacturerFilterModelDTO, object argument5,
            int pageIndex, int pageSize, int manufacturerId, int argument9, int storeId,
            object argument11, object argument12, object argument13, int argument14, object argument15,
            bool argument16, bool argument17, bool argument18, int argument19, ProductSortingEnum orderBy,
            bool argument21, bool argument22, bool argument23);
    }

    /// <summary>
    /// Searches the catalog's published products, in the catalog's order, which is their position.
    /// The arguments named by their position are those the callers leave empty; the catalog holds
    /// no store mappings, so storeId narrows nothing.
    /// </summary>
    public class ProductServiceNopAjaxFilters : IProductServiceNopAjaxFilters
    {
        private readonly IRepository<Product> _productRepository;

        public ProductServiceNopAjaxFilters(IRepository<Product> productRepository)
        {
            _productRepository = productRepository;
        }

        /// <summary>
        /// A product matches when it is in one of the categories (if any are given), of the
        /// manufacturer (if above 0), of one of the checked manufacturers (if any), and has one of
        /// the checked options of every specification filter. The result holds one page of the
        /// matches, their count, and the manufacturer and option ids found on them.
        /// </summary>
        public Task<SearchProductsResult> SearchProductsAsync(IList<int> categoryIds,
            SpecificationFilterModelDTO specificationFilterModelDTO, object argument3,
            ManufacturerFilterModelDTO manufacturerFilterModelDTO, object argument5,
            int pageIndex, int pageSize, int manufacturerId, int argument9, int storeId,
            object argument11, object argument12, object argument13, int argument14, object argument15,
            bool argument16, bool argument17, bool argument18, int argument19, ProductSortingEnum orderBy,
            bool argument21, bool argument22, bool argument23)
        {
            var manufacturerIds = manufacturerFilterModelDTO?.SelectedFilterIds ?? new List<int>();
            var specificationFilters = specificationFilterModelDTO?.SpecificationFilterDTOs ?? new List<SpecificationFilterDTO>();

            var products = _productRepository.Table.AsEnumerable()
                .Where(p => p.Published
                    && (categoryIds.Count == 0 || p.CategoryIds.Any(categoryIds.Contains))
                    && (manufacturerId == 0 || p.ManufacturerIds.Contains(manufacturerId))
                    && (manufacturerIds.Count == 0 || p.ManufacturerIds.Any(manufacturerIds.Contains))
                    && specificationFilters.All(f => p.SpecificationAttributeOptionIds.Any(f.SelectedFilterIds.Contains)))
                .ToList();

            return Task.FromResult(new SearchProductsResult
            {
                ProductsPagedList = new PagedList<Product>(products, pageIndex, pageSize),
                ManufacturerIds = products.SelectMany(p => p.ManufacturerIds).Distinct().ToList(),
                SpecificationOptionIds = products.SelectMany(p => p.SpecificationAttributeOptionIds).Distinct().ToList()
            });
        }
    }
}
