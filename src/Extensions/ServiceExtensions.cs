/*
 * Adds lookup helpers to the catalog services that query the specification-attribute and
 * manufacturer repositories directly, resolving each repository from the engine container on every
 * call. The service each method extends is never used; it only makes the method callable through
 * that service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nop.Core.Domain.Catalog;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Catalog;

namespace ObneRia.Nop.Plugins.AjaxFilters.Pro.Extensions
{
    public static class ServiceExtensions
    {
        public static SpecificationAttribute GetSpecificationAttributeByName(this ISpecificationAttributeService specificationAttributeService, string name)
        {
            // Returns null when no name matches; when several rows share the name, it returns
            // whichever row the database yields first.
            return EngineContext.Current
                .Resolve<IRepository<SpecificationAttribute>>()
                .Table
                .Where(sa => sa.Name.Equals(name))
                .FirstOrDefault();
        }

        public static IList<SpecificationAttribute> GetSpecificationAttributeByIds(this ISpecificationAttributeService specificationAttributeService, int[] ids)
        {
            var specifications = EngineContext.Current.Resolve<IRepository<SpecificationAttribute>>()
                .Table
                .Where(sa => ids.Contains(sa.Id))
                .OrderBy(sa => sa.Id)
                .ToList();
            var sortedSpecifications = new List<SpecificationAttribute>();

            // Rebuilds the list in the order of ids, so ids [5, 2] give attribute 5 then attribute
            // 2. Ids with no row are dropped, and a repeated id adds the same attribute twice.
            foreach (var id in ids)
            {
                var specification = specifications.Find(x => x.Id == id);
                if (specification != null)
                {
                    sortedSpecifications.Add(specification);
                }
            }

            return sortedSpecifications;
        }

        public static IList<Manufacturer> GetManufacturersByIds(this IManufacturerService manufacturerService, int[] ids)
        {
            // Only published, non-deleted manufacturers are returned, ordered by DisplayOrder
            // rather than by the order of ids. An id that matches no such row is simply left out.
            return EngineContext.Current
                .Resolve<IRepository<Manufacturer>>()
                .Table
                .Where(m => ids.Contains(m.Id) && !m.Deleted && m.Published)
                .OrderBy(m => m.DisplayOrder)
                .ToList();
        }
    }
}
