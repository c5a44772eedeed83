namespace ObneRia.Nop.Plugins.AjaxFilters.Pro.Domain.Enums
{
    /// <summary>
    /// Which drop-downs the search widget shows above its specification drop-downs.
    /// </summary>
    public enum NopAjaxFiltersProUIMode
    {
        CategoryAndManufacturer,
        CategorySubcategoryAndManufacturer,
        CategoryOnly,
        CategoryAndSubcategory,
        ManufacturerOnly
    }
}
