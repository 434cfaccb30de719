/*
 * Holds the hosting entries bound from the "Talvoria" configuration section and offers a
 * case-insensitive lookup by hosting ID.
 */
using EPiServer.ServiceLocation;
using Microsoft.Extensions.Options;

namespace Talvoria.Optimizely.CMS.Configuration;

public class HostingEntry
  {
    public string Name { get; set; }
    public int ContentContainerId { get; set; }
    public int ContentTypeId { get; set; }
    public PublishingType PublishingType { get; set; }
    public string SignatureToken { get; set; }
    public string HostingId { get; set; }
    public Boolean SaveAsDraft { get; set; } = true;
  }

  public class TalvoriaOptions
  {
    /// <summary>
    /// Stays null when the section has no Hosting list, which is why callers test it with ?.
    /// </summary>
    public List<HostingEntry> Hosting { get; set; } = null;

    /// <summary>
    /// The options the site bound from its "Talvoria" section, for classes made outside the container.
    /// </summary>
    public static TalvoriaOptions LoadFromConfig() => ServiceLocator.Current.GetInstance<IOptions<TalvoriaOptions>>().Value;
  }


public static class TalvoriaOptionsExtensions
{
  public static HostingEntry FindHosting(this TalvoriaOptions options, string hostingId)
  {
    // Hosting must not be null here; the first entry in list order whose ID matches, ignoring
    // case, is returned.
    foreach (var entry in options.Hosting)
    {
      if (string.Compare(entry.HostingId, hostingId, StringComparison.InvariantCultureIgnoreCase) == 0) return entry;
    }

    return null;
  }
}
