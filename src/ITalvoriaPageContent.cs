/*
 * The fields that an imported page carries, whatever content class the hosting entry's content
 * type gives it.
 */
namespace Talvoria.Optimizely.CMS;

public interface ITalvoriaPageContent
{
  string Description { get; set; }
  int Version { get; set; }
  string ProjectId { get; set; }
  string PageKey { get; set; }
  string ImportedHtml { get; set; }
}
