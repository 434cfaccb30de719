/*
 * Fetches a delivered resource, such as a page's HTML, as text from its download URL.
 */
namespace Talvoria.Optimizely.CMS;

public class TalvoriaResourceDownloader
{
  private static readonly HttpClient Client = new();

  public string DownloadText(string url) => Client.GetStringAsync(url).GetAwaiter().GetResult();
}
