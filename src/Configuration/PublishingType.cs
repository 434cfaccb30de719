/*
 * What a hosting entry publishes into; the admin page's "0" is its placeholder.
 */
namespace Talvoria.Optimizely.CMS.Configuration;

public enum PublishingType
{
  Page = 1,
  Block = 2
}
