/*
 * These tests drive a running shop over HTTP and check four things: where the filter widget's form
 * appears on the home page, the text rows returned by GetCategories, GetManufacturers and
 * GetSpecification, and the redirect target of the Search post. Each test builds its own Shop and
 * disposes it at the end. Settings are changed through SetAsync before the requests that depend on
 * them. Some tests repeat a request between changes to show whether a cached result was served.
 */
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Data;
using Xunit;

namespace ObneRia.Nop.Plugins.AjaxFilters.Pro.Tests
{
    public class WidgetTests
    {
        [Fact]
        public async Task HomePageShowsTheWidgetInItsZoneWithSpecificationsInPositionOrder()
        {
            using var shop = new Shop();

            var page = await shop.Client.GetStringAsync("/");

            // If the first and last index of "<form" are equal, the page holds at most one form.
            var form = page.IndexOf("<form", StringComparison.Ordinal);
            Assert.Equal(form, page.LastIndexOf("<form", StringComparison.Ordinal));
            // The form's position must fall between the home_page_top and
            // home_page_before_categories markers, so it renders inside that zone.
            Assert.InRange(form, page.IndexOf("id=\"home_page_top\""), page.IndexOf("id=\"home_page_before_categories\""));
            Assert.Contains("name=\"subCategoryId\"", page);
            Assert.True(page.IndexOf("CPU type") < page.IndexOf("Screen size"));
        }

        [Theory]
        [InlineData("NopAjaxFiltersProSettings.EnableAjaxFiltersPro", "false", false)]
        [InlineData("NopAjaxFiltersSettings.EnableAjaxFilters", "false", false)]
        [InlineData("WidgetSettings.ActiveWidgetSystemNames", "ObneRia.Nop.Plugins.AjaxFilters.Pro", false)]
        [InlineData("NopAjaxFiltersProSettings.UIMode", "CategoryOnly", false)]
        [InlineData("NopAjaxFiltersProSettings.UIMode", "CategoryAndManufacturer", true)]
        public async Task WidgetIsHiddenUnlessEnabledWithTheBasePluginActiveAndItsModesListsFilled(string name, string value, bool shown)
        {
            using var shop = new Shop();
            // Every category id is listed as having no filters, with a space after the first
            // comma. With this list, CategoryOnly mode leaves the widget hidden, while
            // CategoryAndManufacturer mode still shows it.
            await shop.SetAsync("NopAjaxFiltersSettings.CategoriesWithoutFilters", "1, 2,3,4,5,6,7");
            await shop.SetAsync(name, value);

            var page = await shop.Client.GetStringAsync("/");

            // Visibility is judged only by whether any "<form" text appears on the page.
            Assert.Equal(shown, page.Contains("<form", StringComparison.Ordinal));
        }

        [Fact]
        public async Task GetCategoriesIsCachedPerCustomerRolesUntilACategoryChanges()
        {
            using var shop = new Shop();
            Assert.Equal("Computers, Electronics", await shop.GetRowsAsync("GetCategories", "parentCategoryId=0"));
            Assert.Equal("All available (2), Desktops, Notebooks", await shop.GetRowsAsync("GetCategories", "parentCategoryId=1"));

            // Electronics (id 4, see the search cases) is now excluded, yet it is still listed, so
            // the earlier cached rows are reused.
            await shop.SetAsync("NopAjaxFiltersSettings.CategoriesWithoutFilters", "4,7");
            Assert.Equal("Computers, Electronics", await shop.GetRowsAsync("GetCategories", "parentCategoryId=0"));

            // Adding role 3 to the customer changes the roles the cache is keyed on, so the list
            // is rebuilt and Electronics drops out.
            shop.GetService<IRepository<Customer>>().Table.First().CustomerRoleIds.Add(3);
            Assert.Equal("Computers", await shop.GetRowsAsync("GetCategories", "parentCategoryId=0"));

            var categories = shop.GetService<IRepository<Category>>();
            var computers = categories.Table.First(c => c.Id == 1);
            computers.Name = "PCs";
            // Saving the renamed category through the repository makes the next call return "PCs"
            // instead of the cached name.
            await categories.UpdateAsync(computers);
            Assert.Equal("PCs", await shop.GetRowsAsync("GetCategories", "parentCategoryId=0"));
        }

        [Fact]
        public async Task GetCategoriesListsTheWholeTreeAsBreadcrumbsUnlessTopLevelOnly()
        {
            using var shop = new Shop();
            await shop.SetAsync("NopAjaxFiltersProSettings.ShowTopLevelCategoriesOnly", "false");

            // Each subcategory is listed after its parent as "parent >> child".
            Assert.Equal("Computers, Computers >> Desktops, Computers >> Notebooks, Electronics, Electronics >> Camera & photo, Electronics >> Cell phones",
                await shop.GetRowsAsync("GetCategories", "parentCategoryId=0"));
        }

        [Fact]
        public async Task GetManufacturersCountsTheCategorysPublishedProductsWithItsSubcategories()
        {
            using var shop = new Shop();

            Assert.Equal("All available (4), HP, Apple", await shop.GetRowsAsync("GetManufacturers", "categoryId=1"));
            // With categoryId 0 there is no "All available" row, and the first manufacturer row
            // carries a count.
            Assert.Equal("HP (7), Apple, Nikon", await shop.GetRowsAsync("GetManufacturers", "categoryId=0"));

            await shop.SetAsync("CatalogSettings.ShowProductsFromSubcategories", "false");
            // Once subcategory products stop counting, Computers has no products of its own, so
            // only the bare "All available" row is left.
            Assert.Equal("All available", await shop.GetRowsAsync("GetManufacturers", "categoryId=1"));
        }

        [Fact]
        public async Task GetSpecificationOffersTheOptionsOfTheMatchingProducts()
        {
            using var shop = new Shop();

            Assert.Equal("All available (2), 13.3 in, 15.6 in",
                await shop.GetRowsAsync("GetSpecification", "specificationId=1&categoryId=3&manufacturerId=2&selectedSpecificationIds=4&selectedSpecificationIds=0"));
            Assert.Equal("All available (2), Intel Core i7", await shop.GetRowsAsync("GetSpecification", "specificationId=2&manufacturerId=1"));
            // With specificationId 0, only the "All available" row with its count is returned.
            Assert.Equal("All available (1)", await shop.GetRowsAsync("GetSpecification", "specificationId=0&categoryId=3&selectedSpecificationIds=2"));
        }

        [Theory]
        [InlineData("categoryId=1&subCategoryId=3&manufacturerId=2&specificationOptions=4&specificationOptions=0&specificationOptions=1",
            "/category/notebooks#/spec2=4&spec1=1&manufacturers=2")]
        [InlineData("categoryId=4&specificationOptions=0", "/category/electronics")]
        [InlineData("manufacturerId=2&specificationOptions=5", "/manufacturer/hp#/spec3=5")]
        [InlineData("specificationOptions=5", "/")]
        public async Task SearchRedirectsToTheChosenPageWithTheFiltersAfterTheHash(string form, string location)
        {
            using var shop = new Shop();

            var response = await shop.PostAsync("/AjaxFiltersProSearch/Search", form);

            // OriginalString is compared, so the relative Location is checked exactly as it was
            // sent.
            Assert.Equal(location, response.Headers.Location.OriginalString);
        }

        [Fact]
        public async Task SearchPutsTheLanguageCodeInFrontWhenLanguagesHaveSeoUrls()
        {
            using var shop = new Shop();
            await shop.SetAsync("LocalizationSettings.SeoFriendlyUrlsForLanguagesEnabled", "true");

            var response = await shop.PostAsync("/AjaxFiltersProSearch/Search", "categoryId=5");

            Assert.Equal("/en/category/camera-photo", response.Headers.Location.OriginalString);
        }
    }
}
