/*
 * Stand-in for the CMS host's dynamic data store: records kept in memory, one store per type,
 * each record found by its identity.
 */
using System.Collections.Concurrent;
using EPiServer.Data.Dynamic;

namespace EPiServer.Data
{
  public class Identity
  {
    public Guid ExternalId { get; set; }

    public static implicit operator Identity(Guid id) => new() { ExternalId = id };
  }
}

namespace EPiServer.Data.Dynamic
{
  public interface IDynamicData
  {
    Identity Id { get; set; }
  }

  public class DynamicDataStoreFactory
  {
    public static DynamicDataStoreFactory Instance { get; } = new();

    private readonly ConcurrentDictionary<Type, DynamicDataStore> _stores = new();

    public DynamicDataStore CreateStore(Type type) => _stores.GetOrAdd(type, _ => new DynamicDataStore());
  }

  public class DynamicDataStore
  {
    /// <summary>
    /// Records live only in this process's memory and are gone on restart, while the CMS's store
    /// keeps them in its database.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, object> _items = new();

    public IQueryable<T> Items<T>() => _items.Values.OfType<T>().AsQueryable();

    public Identity Save(object value)
    {
      var data = (IDynamicData)value;
      data.Id ??= Guid.NewGuid();
      _items[data.Id.ExternalId] = value;
      return data.Id;
    }

    public void Delete(object value) => _items.TryRemove(((IDynamicData)value).Id.ExternalId, out _);

    public void DeleteAll() => _items.Clear();
  }
}
