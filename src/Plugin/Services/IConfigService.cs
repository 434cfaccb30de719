/*
 * Keeps the hosting entries that the admin page edits.
 */
using Talvoria.Optimizely.CMS.Configuration;

namespace Talvoria.Optimizely.CMS.Plugin.Services;

/// <summary>
/// Returns the HostingEntry form that the signature check and the page importer read (token,
/// container, content type, draft flag), looked up by hosting id.
/// </summary>
public interface IConfigService
{
  List<Models.HostingModel>? GetAllHostingModels();
  List<Models.HostingModel>? SaveHostingModel(Models.HostingModel model, bool returnList = true);
  List<Models.HostingModel>? DeleteHostingModel(Guid id);
  void DeleteAllModels();
  List<Models.HostingModel>? ImportHostingModel();
  HostingEntry GetHostingEntry(string hostingId);
}
