/*
 * Serves the configuration page and the JSON endpoints behind it, all gated by the add-on's role
 * policy. The page action builds the site and publishing-type dropdowns from site definitions and
 * localized labels in the user's culture, then fills the view model from the config service. Save,
 * import and delete each hand the work to the same service and return the refreshed list of all
 * entries, so the client can redraw without another request.
 */
using EPiServer.Framework.Localization;
using EPiServer.Shell.Profile.Internal;
using EPiServer.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Talvoria.Optimizely.CMS.Configuration;
using Talvoria.Optimizely.CMS.Plugin.Models;
using Talvoria.Optimizely.CMS.Plugin.Services;
using Talvoria.Optimizely.CMS.Plugin.ViewModels;

namespace Talvoria.Optimizely.CMS.Plugin.Controllers;

[Authorize(Policy = "Talvoria.Optimizely.CMS.Plugin:Security:Policy")]
public class TalvoriaConfigurationController : Controller
{
  private readonly IConfigService _hostingService;
  private readonly ISiteDefinitionRepository _siteDefinitionRepository;
  private readonly ICurrentUiCulture _currentUiCulture;
  private readonly TalvoriaOptions _options;

  public TalvoriaConfigurationController(IConfigService hostingService,
    ISiteDefinitionRepository siteDefinitionRepository, ICurrentUiCulture currentUiCulture, IOptions<TalvoriaOptions> options)
  {
    _hostingService = hostingService;
    _siteDefinitionRepository = siteDefinitionRepository;
    _currentUiCulture = currentUiCulture;
    _options = options.Value;
  }

  [HttpGet]
  [Route("~/talvoria-addon/talvoria-configuration")]
  public IActionResult TalvoriaConfiguration()
  {
    // The culture comes from the signed-in user's profile, looked up by user name, and drives
    // every label below and the view's two-letter language code.
    var clientCulture = _currentUiCulture.Get(ControllerContext.HttpContext.User.Identity.Name);
    ViewData["EpiLanguage"] = clientCulture.TwoLetterISOLanguageName;
    // Key "0" is the placeholder choice, and each real site follows, keyed by its Id as a string.
    var siteNames = new List<KeyValueItem>
    {
      new() { Key = "0", Value = LocalizationService.Current.GetStringByCulture("/vevconfig/selectsite", clientCulture) }
    };
    foreach (var site in _siteDefinitionRepository.List())
    {
      siteNames.Add(new KeyValueItem { Key = site.Id.ToString(), Value = site.Name });
    }

    var viewModel = new AdminViewModel
    {
      HostingModels = _hostingService.GetAllHostingModels(),
      SiteNames = siteNames,
    };
    // Keys are the enum values as integers, so a selection posts straight into
    // HostingModel.PublishingType, with "0" as the placeholder.
    viewModel.PublishingTypes = new List<KeyValueItem>
    { 
      new() { Key = "0", Value = LocalizationService.Current.GetStringByCulture("/vevconfig/selecttype", clientCulture) },
      new() { Key = ((int)PublishingType.Page).ToString(), Value = LocalizationService.Current.GetStringByCulture("/vevconfig/pagetype", clientCulture) },
      new() { Key = ((int)PublishingType.Block).ToString(), Value = LocalizationService.Current.GetStringByCulture("/vevconfig/blocktype", clientCulture) }
    };
    // The import button appears only when the store is empty and configuration holds at least one
    // hosting entry; a null Hosting list makes the ?. comparison false.
    viewModel.ShowImportButton = (_hostingService.GetAllHostingModels().Count == 0 && _options.Hosting?.Count > 0);
    return View("~/Plugin/Views/TalvoriaConfiguration/Index.cshtml", viewModel);
  }

  [HttpPost]
  [Route("~/api/talvoria/configuration/save")]
  public ActionResult SaveHosting([FromBody] HostingModel entry)
  {
    return new JsonResult(_hostingService.SaveHostingModel(entry));
  }

  [HttpPost]
  [Route("~/api/talvoria/configuration/import")]
  public ActionResult ImportHosting()
  {
    return new JsonResult(_hostingService.ImportHostingModel());
  }

  [HttpPost]
  [Route("~/api/talvoria/configuration/delete")]
  public ActionResult DeleteHosting([FromBody] string entryId)
  {
    // The body is a bare JSON string, and a value that is not a valid GUID makes the Guid
    // constructor throw before the service is called.
    return new JsonResult(_hostingService.DeleteHostingModel(new Guid(entryId)));
  }

  [HttpGet]
  [Route("~/api/talvoria/configuration/models")]
  public ActionResult GetHostingModels ()
  {
    return new JsonResult(_hostingService.GetAllHostingModels());
  }
}
