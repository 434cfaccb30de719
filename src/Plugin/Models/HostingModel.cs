/*
 * Shapes one hosting entry as the admin page and JSON endpoints exchange it, and TypeGen emits a
 * matching TypeScript interface.
 */
using TypeGen.Core.TypeAnnotations;

namespace Talvoria.Optimizely.CMS.Plugin.Models;

[ExportTsInterface(OutputDir = "React/GeneratedTypes")]
public class HostingModel
{
  /// <summary>
  /// Optional on the client, since SaveHostingModel gives a Guid.Empty Id a new value.
  /// </summary>
  [TsOptional]
  public Guid Id { get; set; }

  public string? Name { get; set; }

  public int ContentContainerId { get; set; }
  public int ContentTypeId { get; set; }
  public int PublishingType { get; set; }
  public string? SignatureToken { get; set; }
  public string HostingId { get; set; }
  public Boolean SaveAsDraft { get; set; } = true;
  public string SiteId { get; set; }
}
