// Stand-in for Volo.Abp.MultiTenancy and Volo.Abp.Data (not served here): the current tenant and
// the data filters, each held per async flow.
using System;
using System.Collections.Immutable;
using System.Threading;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.MultiTenancy
{
    public interface IMultiTenant
    {
        Guid? TenantId { get; }
    }

    public interface ICurrentTenant
    {
        Guid? Id { get; }
        IDisposable Change(Guid? id);
    }

    public class CurrentTenant : ICurrentTenant, ISingletonDependency
    {
        private readonly AsyncLocal<Guid?> _id = new AsyncLocal<Guid?>();

        public Guid? Id => _id.Value;

        public IDisposable Change(Guid? id)
        {
            var previous = _id.Value;
            _id.Value = id;
            return new DisposeAction(() => _id.Value = previous);
        }
    }
}

namespace Volo.Abp.Data
{
    public class ConnectionStringNameAttribute(string name) : Attribute
    {
        public string Name { get; } = name;
    }

    public interface IDataFilter
    {
        IDisposable Disable<TFilter>();
        bool IsEnabled<TFilter>();
    }

    public class DataFilter : IDataFilter, ISingletonDependency
    {
        private readonly AsyncLocal<ImmutableHashSet<Type>> _disabled = new AsyncLocal<ImmutableHashSet<Type>>();

        public IDisposable Disable<TFilter>()
        {
            var previous = _disabled.Value ?? ImmutableHashSet<Type>.Empty;
            _disabled.Value = previous.Add(typeof(TFilter));
            return new DisposeAction(() => _disabled.Value = previous);
        }

        /// <summary>
        /// Every filter counts as on until Disable is called in the flow; ABP's DataFilter starts
        /// each from default states configurable in its options.
        /// </summary>
        public bool IsEnabled<TFilter>() => _disabled.Value?.Contains(typeof(TFilter)) != true;
    }
}
