/*
 * Exercises the add-on's admin side through the example site under the test host: the
 * configuration page and its role gate, the save, import, delete and list calls of the
 * configuration API, the shell menu link, the service registration and the TypeScript name
 * converter. The site is one fixture shared by all tests of the class, but each test gets a fresh
 * instance whose constructor empties the stored hosting entries. Requests sign in with HTTP Basic
 * as configured users, so the role checks run through the site's own authorization policies.
 * Expected values such as container 5, content type 100 and the campaigns token come from the
 * site's configuration.
 */
using System.Globalization;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using EPiServer.Shell.Modules;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Talvoria.Optimizely.CMS;
using Talvoria.Optimizely.CMS.Configuration;
using Talvoria.Optimizely.CMS.Plugin;
using Talvoria.Optimizely.CMS.Plugin.Models;
using Talvoria.Optimizely.CMS.Plugin.Services;
using Xunit;

namespace Talvoria.Tests;

public class AdminTests : IClassFixture<WebApplicationFactory<Program>>
{
  private const string Page = "/talvoria-addon/talvoria-configuration";
  private readonly WebApplicationFactory<Program> _site;
  private readonly HttpClient _editor;

  public AdminTests(WebApplicationFactory<Program> site)
  {
    _site = site;
    _editor = Client("editor");
    using var scope = site.Services.CreateScope();
    // The entries live in a store that outlives one test, so each test starts by deleting them
    // all; without this, an earlier test's entries would break the Single and list-order
    // assertions.
    scope.ServiceProvider.GetRequiredService<IConfigService>().DeleteAllModels();
  }

  private HttpClient Client(string user)
  {
    var client = _site.CreateClient();
    // The password is the user name with "-pass" appended, e.g. editor:editor-pass, which the
    // sign-in handler compares with the site's "Users" entries.
    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($"{user}:{user}-pass")));
    return client;
  }

  /// <summary>
  /// Every configuration action answers with the stored list of entries, which this helper reads
  /// back; the body goes as JSON, so a plain string is sent as a quoted JSON string.
  /// </summary>
  private async Task<List<HostingModel>> Post(string action, object body = null)
  {
    var response = await _editor.PostAsJsonAsync("/api/talvoria/configuration/" + action, body);
    return await response.Content.ReadFromJsonAsync<List<HostingModel>>();
  }

  [Fact]
  public async Task Page_is_gated_by_role_and_shows_labels_sites_and_types()
  {
    var anonymous = await _site.CreateClient().GetAsync(Page);
    // With no Authorization header the answer is 401 carrying the Basic challenge; the visitor
    // signs in but lacks the role the page requires, so gets 403.
    Assert.Equal((HttpStatusCode.Unauthorized, "Basic"), (anonymous.StatusCode, anonymous.Headers.WwwAuthenticate.Single().Scheme));
    Assert.Equal(HttpStatusCode.Forbidden, (await Client("visitor").GetAsync(Page)).StatusCode);
    var html = await _editor.GetStringAsync(Page);
    // Publishing types appear as key/value pairs with the enum's numbers as string keys, and with
    // no entry stored yet the page still offers the import button.
    foreach (var text in new[] { "lang=\"en\"", "Select site", "Main site", "Nordic site", "Select publishing type", "\"key\":\"1\",\"value\":\"Page\"", "\"key\":\"2\",\"value\":\"Block\"", "id=\"import\"" })
      Assert.Contains(text, html);
  }

  [Fact]
  public async Task Save_gives_a_new_entry_an_id_and_a_given_id_replaces()
  {
    // Save answers with the whole list; starting from an empty store it holds exactly one entry.
    var saved = Assert.Single(await Post("save", new HostingModel { HostingId = "h", Name = "First" }));
    Assert.NotEqual(Guid.Empty, saved.Id);
    // Passing back the returned Id makes the save overwrite that entry instead of adding a second
    // one, so the list stays at one.
    var replaced = Assert.Single(await Post("save", new HostingModel { Id = saved.Id, HostingId = "h", Name = "Second", PublishingType = 2 }));
    Assert.Equal((saved.Id, "Second", 2), (replaced.Id, replaced.Name, replaced.PublishingType));
  }

  [Fact]
  public async Task Import_adds_configured_entries_not_stored_yet()
  {
    await Post("save", new HostingModel { HostingId = "news", Name = "Stored" });
    var models = await Post("import");
    // OrderBy on a bool puts false first, so the stored entry precedes the imported campaigns
    // entry; the stored "news" entry keeps the name "Stored", so import neither overwrote nor
    // duplicated it.
    Assert.Equal(["Stored", "Campaigns"], models.OrderBy(m => m.HostingId == "campaigns").Select(m => m.Name));
    Assert.Equal((5, 100, 1, "campaigns-secret", true), models.Where(m => m.HostingId == "campaigns")
      .Select(m => (m.ContentContainerId, m.ContentTypeId, m.PublishingType, m.SignatureToken, m.SaveAsDraft)).Single());
    // Once every configured entry is stored, the page no longer offers the import button.
    Assert.DoesNotContain("id=\"import\"", await _editor.GetStringAsync(Page));
  }

  [Fact]
  public async Task Delete_removes_the_entry_with_the_given_id()
  {
    var kept = Assert.Single(await Post("save", new HostingModel { HostingId = "kept" }));
    var deleted = (await Post("save", new HostingModel { HostingId = "deleted" })).Single(m => m.HostingId == "deleted");
    // The id is sent as a JSON string body; the answer is the remaining list, holding only the
    // kept entry.
    Assert.Equal(kept.Id, Assert.Single(await Post("delete", deleted.Id.ToString())).Id);
  }

  [Fact]
  public async Task Models_lists_stored_entries_by_site()
  {
    await Post("save", new HostingModel { HostingId = "b", SiteId = "2" });
    await Post("save", new HostingModel { HostingId = "a", SiteId = "1" });
    var models = await _editor.GetFromJsonAsync<List<HostingModel>>("/api/talvoria/configuration/models");
    // "b" was saved before "a", yet "a" comes first: the list follows SiteId, not save order.
    Assert.Equal(["a", "b"], models.Select(m => m.HostingId));
  }

  [Fact]
  public async Task Menu_item_links_the_page_for_users_meeting_the_policy()
  {
    Assert.Contains($"<a href=\"{Page}\">Talvoria</a>", await _editor.GetStringAsync("/"));
    Assert.DoesNotContain(Page, await Client("visitor").GetStringAsync("/"));
    // This sets the UI culture of the test thread only; the shell request above took its culture
    // from the signed-in user's configured UiCulture instead.
    CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("sv");
    Assert.Equal("Talvoria fallback", new MenuProvider().GetMenuItems().Single().Text);
  }

  [Fact]
  public void AddTalvoria_binds_options_adds_the_module_once_and_defines_the_policy()
  {
    // Registering twice shows that the protected module list still ends up with a single item.
    var services = new ServiceCollection()
      .AddTalvoria(_site.Services.GetRequiredService<IConfiguration>())
      .AddTalvoria(_site.Services.GetRequiredService<IConfiguration>())
      .BuildServiceProvider();
    Assert.Single(services.GetRequiredService<IOptions<ProtectedModuleOptions>>().Value.Items);
    // Looking up "NEWS" finds the entry configured as "news", so the hosting lookup ignores letter
    // case.
    Assert.Equal(PublishingType.Page, services.GetRequiredService<IOptions<TalvoriaOptions>>().Value.FindHosting("NEWS").PublishingType);
    var policy = services.GetRequiredService<IOptions<AuthorizationOptions>>().Value.GetPolicy("Talvoria.Optimizely.CMS.Plugin:Security:Policy");
    // The policy is found under this exact name and requires the CmsEditors role.
    Assert.Contains("CmsEditors", policy.Requirements.OfType<Microsoft.AspNetCore.Authorization.Infrastructure.RolesAuthorizationRequirement>().Single().AllowedRoles);
  }

  private struct Point;

  [Fact]
  public void NameConverter_names_typescript_types()
  {
    var converter = new NameConverter();
    Assert.Equal(["IHostingModel", "IIConfigService", "PublishingTypeEnum", "Point"],
      new[] { typeof(HostingModel), typeof(IConfigService), typeof(PublishingType), typeof(Point) }.Select(t => converter.Convert(t.Name, t)));
  }
}
