// Stand-in for the shop host's data layer (Nop.Data): rows kept in memory instead of a database.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Nop.Core;
using Nop.Core.Events;
using Nop.Core.Infrastructure;
using Nop.Services.Events;

namespace Nop.Data
{
    public interface IRepository<TEntity> where TEntity : BaseEntity
    {
        IQueryable<TEntity> Table { get; }

        Task InsertAsync(TEntity entity);

        Task UpdateAsync(TEntity entity);

        Task DeleteAsync(TEntity entity);
    }

    /// <summary>
    /// Rows kept in a list; each change publishes its entity event.
    /// </summary>
    public class Repository<TEntity> : IRepository<TEntity> where TEntity : BaseEntity
    {
        private readonly List<TEntity> _entities = new();
        private readonly IEventPublisher _eventPublisher;

        public Repository(IEventPublisher eventPublisher)
        {
            _eventPublisher = eventPublisher;
        }

        /// <summary>
        /// A copy of the rows, so that a reader never meets a change half made.
        /// </summary>
        public IQueryable<TEntity> Table
        {
            get
            {
                lock (_entities)
                {
                    return _entities.ToList().AsQueryable();
                }
            }
        }

        /// <summary>
        /// A row without an Id gets the next free one.
        /// </summary>
        public async Task InsertAsync(TEntity entity)
        {
            lock (_entities)
            {
                if (entity.Id == 0)
                {
                    entity.Id = _entities.Select(e => e.Id).DefaultIfEmpty().Max() + 1;
                }

                _entities.Add(entity);
            }

            await _eventPublisher.PublishAsync(new EntityInsertedEvent<TEntity>(entity));
        }

        public async Task UpdateAsync(TEntity entity)
        {
            lock (_entities)
            {
                _entities[_entities.FindIndex(e => e.Id == entity.Id)] = entity;
            }

            await _eventPublisher.PublishAsync(new EntityUpdatedEvent<TEntity>(entity));
        }

        public async Task DeleteAsync(TEntity entity)
        {
            lock (_entities)
            {
                _entities.RemoveAll(e => e.Id == entity.Id);
            }

            await _eventPublisher.PublishAsync(new EntityDeletedEvent<TEntity>(entity));
        }
    }

    public enum DataProviderType
    {
        SqlServer,
        PostgreSQL
    }

    public class DataSettings
    {
        public DataProviderType DataProvider { get; set; }
    }

    /// <summary>
    /// The data provider is named by the configuration key DataProvider; SqlServer when unset.
    /// </summary>
    public static class DataSettingsManager
    {
        public static DataSettings LoadSettings()
        {
            var configuration = EngineContext.Current.Resolve<IConfiguration>();

            return new DataSettings { DataProvider = configuration.GetValue("DataProvider", DataProviderType.SqlServer) };
        }
    }
}
