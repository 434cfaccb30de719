/*
 * Keeps hosting entries in the CMS dynamic data store and maps them between the stored type and
 * the admin model. Saving writes one record whose identity is the model's Id, which listing reads
 * back through ExternalId. Save, delete and import each end by returning the whole list, ordered
 * by SiteId. Import copies entries from configuration and skips any whose hosting ID is already
 * stored.
 */
using EPiServer.Data;
using EPiServer.Data.Dynamic;
using Obnodex.Optimizely.TalvoriaConfig.Models;
using Microsoft.Extensions.Options;
using System.Linq;
using Talvoria.Optimizely.CMS.Configuration;

namespace Talvoria.Optimizely.CMS.Plugin.Services;

public class ConfigService : IConfigService
{
  private readonly TalvoriaOptions _options;
  private readonly DynamicDataStore _dynamicTalvoriaHostStore;

  public ConfigService(IOptions<TalvoriaOptions> options)
  {
    _options = options.Value;
    _dynamicTalvoriaHostStore = DynamicDataStoreFactory.Instance.CreateStore(typeof(HostingModelDDS));
  }

  public List<Models.HostingModel>? GetAllHostingModels()
  {
    // Items are copied into admin models, then sorted by the SiteId string, so entries of one site
    // sit together.
    return _dynamicTalvoriaHostStore.Items<HostingModelDDS>()?.Select(e =>
      new Models.HostingModel
      {
        ContentContainerId = e.ContentContainerId,
        ContentTypeId = e.ContentTypeId,
        HostingId = e.HostingId,
        Id = e.Id.ExternalId,
        PublishingType = e.PublishingType,
        Name = e.Name,
        SaveAsDraft = e.SaveAsDraft,
        SignatureToken = e.SignatureToken,
        SiteId = e.SiteId
      }
    )
      .ToList()
      .OrderBy(x => x.SiteId)
      .ToList();
  }

  // Save a Hosting item in DDS
  // Provide an Id to force replace an existing item
  public List<Models.HostingModel>? SaveHostingModel(Models.HostingModel model, bool returnList = true)
  {
    // Guid.Empty marks a new entry, and the generated Id is written back into the caller's model.
    if (model.Id == Guid.Empty)
    {
      model.Id = Guid.NewGuid();
    }

    HostingModelDDS hosting = new HostingModelDDS
    {
      Id = model.Id,
      ContentContainerId = model.ContentContainerId,
      ContentTypeId = model.ContentTypeId,
      HostingId = model.HostingId,
      PublishingType = model.PublishingType,
      Name = model.Name,
      SignatureToken = model.SignatureToken,
      SaveAsDraft = model.SaveAsDraft,
      SiteId = model.SiteId
    };
    _dynamicTalvoriaHostStore.Save(hosting);

    // Import passes false here so the store is not reloaded after every imported entry.
    if (!returnList) return null;
    return GetAllHostingModels();
  }

  public List<Models.HostingModel>? DeleteHostingModel(Guid id)
  {
    // Only the Id is set, because the store finds the record to remove by its identity.
    _dynamicTalvoriaHostStore.Delete(new HostingModelDDS { Id = id });
    return GetAllHostingModels();
  }

  public void DeleteAllModels()
  {
    _dynamicTalvoriaHostStore.DeleteAll();
  }

  public List<Models.HostingModel>? ImportHostingModel()
  {
    if (_options.Hosting?.Count > 0)
    {
      foreach (var hostingEntry in _options.Hosting)
      {
        // Matching here is exact and case-sensitive, whereas FindHosting on the options ignores
        // case.
        var currentStoredHosting = GetHostingEntry(hostingEntry.HostingId);
        if (currentStoredHosting != null)
        {
          // Do not import if the selected Hosting is already in use!
          continue;
        }
        // Configuration entries carry no site or Id, so each imported record gets a new Guid and
        // an unset SiteId.
        SaveHostingModel(new Models.HostingModel
          {
            ContentContainerId = hostingEntry.ContentContainerId,
            ContentTypeId = hostingEntry.ContentTypeId,
            HostingId = hostingEntry.HostingId,
            PublishingType = ((int)hostingEntry.PublishingType),
            Name = hostingEntry.Name,
            SignatureToken = hostingEntry.SignatureToken,
            SaveAsDraft = hostingEntry.SaveAsDraft
          },
          returnList: false
        );
      }
    }
    return GetAllHostingModels();
  }

  public HostingEntry GetHostingEntry(string hostingId)
  {
      // When several records share a hosting ID, only the first one returned by the store is used.
      var storedHosting = _dynamicTalvoriaHostStore.Items<HostingModelDDS>()
      .FirstOrDefault(e => e.HostingId == hostingId);

      if (storedHosting == null)
      {
        return null;
      }

      // The stored integer is cast back to the enum without a range check.
      return new HostingEntry
      {
        Name = storedHosting.Name,
        ContentContainerId = storedHosting.ContentContainerId,
        ContentTypeId = storedHosting.ContentTypeId,
        HostingId = hostingId,
        PublishingType = (PublishingType)storedHosting.PublishingType,
        SaveAsDraft = storedHosting.SaveAsDraft,
        SignatureToken = storedHosting.SignatureToken
      };
  }
}
