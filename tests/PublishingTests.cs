using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Talvoria.Optimizely.CMS;
using Xunit;

// The example site sets the static ServiceLocator and the dynamic data store is static: one site at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Talvoria.Tests;

public class PublishingTests(WebApplicationFactory<Program> site) : IClassFixture<WebApplicationFactory<Program>>
{
  private readonly HttpClient _client = site.CreateClient();

  /// <summary>
  /// Gives lower-case hex; the server compares without regard to case, which the ping test relies
  /// on by sending upper case.
  /// </summary>
  private static string Sign(string token, string body) =>
    Convert.ToHexStringLower(HMACSHA256.HashData(Encoding.UTF8.GetBytes(token), Encoding.UTF8.GetBytes(body)));

  /// <summary>
  /// The triple-dollar raw string keeps single and double braces as literal JSON and fills only the
  /// triple-braced holes; pages is spliced in unquoted as the array's items.
  /// </summary>
  private static string Notification(string hosting, string projectId, int version, string pages, string eventName = "PUBLISH") =>
    $$$"""{"hosting":"{{{hosting}}}","event":"{{{eventName}}}","payload":{"projectId":"{{{projectId}}}","version":{{{version}}},"pages":[{{{pages}}}]}}""";

  private Task<HttpResponseMessage> Post(string body, string signature)
  {
    var request = new HttpRequestMessage(HttpMethod.Post, "/api/TalvoriaContentPublisher") { Content = new StringContent(body) };
    // A null signature leaves the header out, which the server treats as a failed check.
    if (signature != null) request.Headers.Add("X-Talvoria-Signature", signature);
    return _client.SendAsync(request);
  }

  /// <summary>
  /// Reads through IContentLoader, which the site maps to the same ContentRepository the importer
  /// saves into; that repository filters children by exact culture, so pages are seen only if
  /// mapped to exactly en or sv.
  /// </summary>
  private List<TalvoriaContentPageBase> Imported(int container, string projectId) =>
    new[] { "en", "sv" }.SelectMany(l => site.Services.GetRequiredService<IContentLoader>()
      .GetChildren<TalvoriaContentPageBase>(new ContentReference(container), CultureInfo.GetCultureInfo(l)))
      .Where(p => p.ProjectId == projectId).OrderBy(p => p.PageKey).ToList();

  [Fact]
  public async Task Publish_creates_one_draft_per_page_and_a_repeat_updates_them()
  {
    // The same two pages are sent twice, the second time with version 4 and a new title for page
    // a.
    foreach (var (version, title) in new[] { (3, "Home"), (4, "Start") })
    {
      var body = Notification("campaigns", "p-draft", version,
        $$"""{"key":"a","title":"{{title}}","description":"D","html":"<p>A</p>","lang":"en-GB"},{"key":"b","title":"Hem","html":"<p>B</p>","lang":"sv"}""");
      Assert.Equal(HttpStatusCode.OK, (await Post(body, Sign("campaigns-secret", body))).StatusCode);
    }

    var pages = Imported(5, "p-draft");
    // Two, not four: the second notification found each page by project id, key and language and
    // updated it.
    Assert.Equal(2, pages.Count);
    // Page a arrived as en-GB and was stored as en; CheckedOut is the draft status, since the
    // campaigns entry saves as draft, and 100 is that entry's content type.
    Assert.Equal(("Start", "D", 4, "a", "<p>A</p>", "en", VersionStatus.CheckedOut, 100),
      (pages[0].Name, pages[0].Description, pages[0].Version, pages[0].PageKey, pages[0].ImportedHtml, pages[0].Language.Name, pages[0].Status, pages[0].ContentTypeID));
    Assert.Equal(("Hem", "sv"), (pages[1].Name, pages[1].Language.Name));
  }

  [Fact]
  public async Task Publish_without_draft_publishes_and_fetches_missing_html_from_download_url()
  {
    // Binding port 0 lets the system pick a free port; the probe is stopped so that HttpListener
    // can take that port.
    var probe = new TcpListener(IPAddress.Loopback, 0);
    probe.Start();
    var prefix = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
    probe.Stop();
    using var server = new HttpListener { Prefixes = { prefix } };
    server.Start();
    // Answers exactly one request with the page body, then ends.
    var serving = Task.Run(async () =>
    {
      var context = await server.GetContextAsync();
      context.Response.OutputStream.Write("<p>Downloaded</p>"u8);
      context.Response.Close();
    });

    // An empty html makes the importer fetch the text from downloadUrl instead.
    var body = Notification("news", "p-published", 1, $$"""{"key":"a","title":"T","html":"","downloadUrl":"{{prefix}}page.html","lang":"en"}""");
    Assert.Equal(HttpStatusCode.OK, (await Post(body, Sign("news-secret", body))).StatusCode);
    // Waiting here makes sure the single request was served and surfaces any error from the
    // serving task.
    await serving;

    var page = Assert.Single(Imported(6, "p-published"));
    // Published rather than CheckedOut because the news entry does not save as draft.
    Assert.Equal(("<p>Downloaded</p>", VersionStatus.Published), (page.ImportedHtml, page.Status));
  }

  [Fact]
  public async Task Ping_answers_ok_with_the_signature_in_any_letter_case()
  {
    var body = """{"hosting":"NEWS","event":"PING"}""";
    // Both the hosting id in upper case and the upper-case signature are accepted.
    Assert.Equal(HttpStatusCode.OK, (await Post(body, Sign("news-secret", body).ToUpperInvariant())).StatusCode);
  }

  [Fact]
  public async Task Rejected_notifications_answer_errors_and_import_nothing()
  {
    var body = Notification("news", "p-rejected", 1, """{"key":"a","title":"T","html":"<p/>"}""");
    // An empty hosting is refused with 400 even with no signature, so this check comes before the
    // signature check.
    var empty = await Post(Notification("", "p-rejected", 1, "{}"), null);
    Assert.Equal((HttpStatusCode.BadRequest, "Missing Hosting in payload"), (empty.StatusCode, await empty.Content.ReadAsStringAsync()));
    var unknown = Notification("nobody", "p-rejected", 1, "{}");
    // An unknown hosting id gives 400, not 401.
    Assert.Equal(HttpStatusCode.BadRequest, (await Post(unknown, Sign("news-secret", unknown))).StatusCode);
    // Replacing T changes only the page title, so the old signature no longer matches the body and
    // the answer is 401.
    Assert.Equal(HttpStatusCode.Unauthorized, (await Post(body.Replace("T", "X"), Sign("news-secret", body))).StatusCode);
    // Signing with another entry's token fails too: the key must be the named entry's own.
    Assert.Equal(HttpStatusCode.Unauthorized, (await Post(body, Sign("campaigns-secret", body))).StatusCode);
    Assert.Equal(HttpStatusCode.Unauthorized, (await Post(body, null)).StatusCode);
    var other = Notification("news", "p-rejected", 1, """{"key":"a","title":"T","html":"<p/>"}""", "UNPUBLISH");
    // A correctly signed event other than PUBLISH or PING gives 400.
    Assert.Equal(HttpStatusCode.BadRequest, (await Post(other, Sign("news-secret", other))).StatusCode);
    // None of the refused notifications created content in the news container.
    Assert.Empty(Imported(6, "p-rejected"));
  }

  [Fact]
  public async Task Reachability_checks_answer()
  {
    // Both GET routes answer without any signature.
    Assert.Equal("""{"message":"GET OK"}""", await _client.GetStringAsync("/api/TalvoriaContentPublisher"));
    Assert.Equal("""{"message":"PING Succeeded"}""", await _client.GetStringAsync("/api/TalvoriaContentPublisher/ping"));
  }

  /// <summary>
  /// A fixed list of enabled languages, whose first name acts as the master language.
  /// </summary>
  private class Enabled(params string[] names) : ILanguageBranchRepository
  {
    public IList<LanguageBranch> ListEnabled() => names.Select(n => new LanguageBranch { Culture = new CultureInfo(n) }).ToList();
  }

  [Fact]
  public void Language_maps_to_same_culture_else_same_language_else_master()
  {
    var mapper = new TalvoriaLanguageMapper(new Enabled("en", "sv-FI", "sv"));
    // "SV" matches "sv" exactly, ignoring case; "sv-SE" has no exact match and its two-letter "sv"
    // first hits "sv-FI", so list order decides; "de" and null match nothing and fall back to the
    // master "en".
    Assert.Equal(["sv", "sv-FI", "en", "en"], new[] { "SV", "sv-SE", "de", null }.Select(l => mapper.MapLanguage(l).Name));
  }
}
