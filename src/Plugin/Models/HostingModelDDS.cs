/*
 * One hosting entry as the dynamic data store keeps it; its identity is the admin model's Id.
 */
using EPiServer.Data;
using EPiServer.Data.Dynamic;

namespace Obnodex.Optimizely.TalvoriaConfig.Models;

public class HostingModelDDS : IDynamicData
{
  public Identity Id { get; set; }
  public string Name { get; set; }
  public int ContentContainerId { get; set; }
  public int ContentTypeId { get; set; }
  public int PublishingType { get; set; }
  public string SignatureToken { get; set; }
  public string HostingId { get; set; }
  public bool SaveAsDraft { get; set; }
  public string SiteId { get; set; }
}
