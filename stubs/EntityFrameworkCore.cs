// Stand-in for Volo.Abp.EntityFrameworkCore and Volo.Abp.Domain.Repositories.EntityFrameworkCore
// (not served here), on EF Core. There is no unit of work: a repository saves at once, and the
// DbContext runs the local event handlers inside the save's transaction.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Volo.Abp.Caching;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.EventBus;
using Volo.Abp.Linq;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp.EntityFrameworkCore
{
    public interface IEfCoreDbContext
    {
        DbSet<TEntity> Set<TEntity>() where TEntity : class;
        Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
    }

    public interface IDbContextProvider<TDbContext>
    {
        IServiceProvider ServiceProvider { get; }
        Task<TDbContext> GetDbContextAsync();
    }

    public class DbContextProvider<TDbContext>(IServiceProvider serviceProvider) : IDbContextProvider<TDbContext>
    {
        public IServiceProvider ServiceProvider => serviceProvider;

        public Task<TDbContext> GetDbContextAsync() => Task.FromResult(serviceProvider.GetRequiredService<TDbContext>());
    }

    public class AbpDbContextOptions
    {
        public Action<DbContextOptionsBuilder, string> Configure { get; set; }
    }

    public class AbpDbContextRegistrationOptions(IServiceCollection services)
    {
        public void AddRepository<TEntity, TRepository>() where TRepository : class
        {
            foreach (var serviceType in typeof(TRepository).GetInterfaces().Append(typeof(TRepository)))
            {
                services.AddTransient(serviceType, typeof(TRepository));
            }
        }
    }

    public abstract class AbpDbContext<TDbContext>(DbContextOptions<TDbContext> options) : DbContext(options), IEfCoreDbContext
        where TDbContext : DbContext
    {
        public IServiceProvider ServiceProvider { get; } = options.FindExtension<CoreOptionsExtension>()?.ApplicationServiceProvider;

        protected Guid? CurrentTenantId => ServiceProvider.GetRequiredService<ICurrentTenant>().Id;

        protected bool IsMultiTenantFilterEnabled => ServiceProvider.GetRequiredService<IDataFilter>().IsEnabled<IMultiTenant>();

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            var configureFilter = typeof(AbpDbContext<TDbContext>).GetMethod(nameof(ConfigureMultiTenantFilter), BindingFlags.Instance | BindingFlags.NonPublic);
            // Only the tenant filter is set up; ABP's AbpDbContext also hides ISoftDelete rows
            // with IsDeleted set and turns their removal into setting that flag.
            foreach (var type in modelBuilder.Model.GetEntityTypes().Select(t => t.ClrType).Where(typeof(IMultiTenant).IsAssignableFrom).ToList())
            {
                configureFilter.MakeGenericMethod(type).Invoke(this, new object[] { modelBuilder });
            }
        }

        /// <summary>While it is on, a tenant sees its own rows, the host those with no tenant.</summary>
        protected void ConfigureMultiTenantFilter<TEntity>(ModelBuilder modelBuilder) where TEntity : class
        {
            modelBuilder.Entity<TEntity>().HasQueryFilter(e => !IsMultiTenantFilterEnabled || EF.Property<Guid?>(e, nameof(IMultiTenant.TenantId)) == CurrentTenantId);
        }

        /// <summary>Runs the handlers of each changed entity after the writes, before the commit.</summary>
        public override async Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default)
        {
            var changed = ChangeTracker.Entries().Where(e => e.State is EntityState.Added or EntityState.Modified or EntityState.Deleted).Select(e => (e.Entity, e.State)).ToList();
            await using var transaction = Database.CurrentTransaction == null ? await Database.BeginTransactionAsync(cancellationToken) : null;
            var result = await base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
            foreach (var (entity, state) in changed)
            {
                var eventType = typeof(EntityChangedEventData<>).MakeGenericType(entity.GetType());
                // Only handlers of EntityChangedEventData for the entity's type are looked up and
                // called; ABP also raises created, updated and deleted events, each reaching
                // handlers registered for that event type.
                var handlerType = typeof(ILocalEventHandler<>).MakeGenericType(eventType);
                var eventData = Activator.CreateInstance(state == EntityState.Deleted ? typeof(EntityDeletedEventData<>).MakeGenericType(entity.GetType()) : eventType, entity);
                foreach (var handler in ServiceProvider.GetServices(handlerType))
                {
                    await (Task)handlerType.GetMethod(nameof(ILocalEventHandler<object>.HandleEventAsync)).Invoke(handler, new[] { eventData });
                }
            }
            if (transaction != null)
            {
                await transaction.CommitAsync(cancellationToken);
            }
            return result;
        }
    }

    public class EfCoreAsyncQueryableExecuter : IAsyncQueryableExecuter, ISingletonDependency
    {
        public Task<int> CountAsync<T>(IQueryable<T> queryable) => queryable.CountAsync();

        public Task<List<T>> ToListAsync<T>(IQueryable<T> queryable) => queryable.ToListAsync();

        public Task<T[]> ToArrayAsync<T>(IQueryable<T> queryable) => queryable.ToArrayAsync();
    }

    public class AbpEntityFrameworkCoreModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddDistributedMemoryCache();
            context.Services.AddSingleton(typeof(IDistributedCache<>), typeof(DistributedCache<>));
            context.Services.AddSingleton(typeof(IDistributedCache<,>), typeof(DistributedCache<,>));
            context.Services.AddTransient(typeof(IDbContextProvider<>), typeof(DbContextProvider<>));
        }
    }
}

namespace Volo.Abp.EntityFrameworkCore.Modeling
{
    public class AbpModelBuilderConfigurationOptions(string tablePrefix, string schema)
    {
        public string TablePrefix { get; set; } = tablePrefix;

        public string Schema { get; set; } = schema;
    }

    public static class AbpEntityTypeBuilderExtensions
    {
        /// <summary>
        /// Does nothing here; ABP's version maps the conventional columns of its base classes and
        /// interfaces, such as the soft-delete flag and extra properties.
        /// </summary>
        public static void ConfigureByConvention(this EntityTypeBuilder b)
        {
        }
    }
}

namespace Volo.Abp.Domain.Repositories.EntityFrameworkCore
{
    public class EfCoreRepository<TDbContext, TEntity, TKey>(IDbContextProvider<TDbContext> dbContextProvider) : IRepository<TEntity, TKey>
        where TDbContext : IEfCoreDbContext
        where TEntity : Entity<TKey>
    {
        protected ICurrentTenant CurrentTenant => Get<ICurrentTenant>();

        protected IDataFilter DataFilter => Get<IDataFilter>();

        public IAsyncQueryableExecuter AsyncExecuter => Get<IAsyncQueryableExecuter>();

        private T Get<T>() => dbContextProvider.ServiceProvider.GetRequiredService<T>();

        public async Task<IQueryable<TEntity>> GetQueryableAsync() => (await dbContextProvider.GetDbContextAsync()).Set<TEntity>();

        public async Task<TEntity> FindAsync(Expression<Func<TEntity, bool>> predicate) => await (await GetQueryableAsync()).Where(predicate).SingleOrDefaultAsync();

        public async Task<TEntity> GetAsync(TKey id)
        {
            // ABP throws EntityNotFoundException here, a subclass of AbpException; this stub
            // throws a plain AbpException.
            return await FindAsync(e => e.Id.Equals(id)) ?? throw new AbpException($"There is no {typeof(TEntity).Name} with id {id}.");
        }

        public Task<TEntity> InsertAsync(TEntity entity) => SaveAsync(entity, EntityState.Added);

        public Task<TEntity> UpdateAsync(TEntity entity) => SaveAsync(entity, EntityState.Modified);

        private async Task<TEntity> SaveAsync(TEntity entity, EntityState state)
        {
            var dbContext = await dbContextProvider.GetDbContextAsync();
            dbContext.Set<TEntity>().Entry(entity).State = state;
            await dbContext.SaveChangesAsync();
            return entity;
        }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class AbpEfCoreServiceCollectionExtensions
    {
        public static IServiceCollection AddAbpDbContext<TDbContext>(this IServiceCollection services, Action<AbpDbContextRegistrationOptions> optionsBuilder)
            where TDbContext : AbpDbContext<TDbContext>
        {
            // A context class without ConnectionStringName fails here with a null reference; ABP
            // falls back to the class's full name.
            var connectionStringName = typeof(TDbContext).GetCustomAttribute<ConnectionStringNameAttribute>().Name;
            // The named connection string is read from configuration as is, null if absent; ABP's
            // resolver falls back to the Default connection string.
            services.AddDbContext<TDbContext>((serviceProvider, builder) => serviceProvider.GetRequiredService<IOptions<AbpDbContextOptions>>().Value.Configure(
                builder, serviceProvider.GetRequiredService<IConfiguration>().GetConnectionString(connectionStringName)));
            foreach (var contextInterface in typeof(TDbContext).GetInterfaces().Where(i => i != typeof(IEfCoreDbContext) && typeof(IEfCoreDbContext).IsAssignableFrom(i)))
            {
                services.AddScoped(contextInterface, serviceProvider => serviceProvider.GetRequiredService<TDbContext>());
            }
            optionsBuilder(new AbpDbContextRegistrationOptions(services));
            return services;
        }
    }
}
