/*
 * Pairs a key with display text for the admin page's dropdown options.
 */
using TypeGen.Core.TypeAnnotations;

namespace Talvoria.Optimizely.CMS.Plugin.Models;

[ExportTsInterface(OutputDir = "React/GeneratedTypes")]
public class KeyValueItem
{
  public string Key { get; set; }
  public string Value { get; set; }
}
