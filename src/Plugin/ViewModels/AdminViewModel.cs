/*
 * Carries what the configuration page renders: stored entries, site and publishing-type choices,
 * and whether the import action appears.
 */
using Talvoria.Optimizely.CMS.Plugin.Models;
using TypeGen.Core.TypeAnnotations;

namespace Talvoria.Optimizely.CMS.Plugin.ViewModels;

[ExportTsInterface(OutputDir = "React/GeneratedTypes")]
public class AdminViewModel
{
  public List<HostingModel> HostingModels { get; set; }
  public List<KeyValueItem> SiteNames { get; set; }
  public List<KeyValueItem> PublishingTypes { get; set; }
  public Boolean ShowImportButton { get; set; } = false;
}
