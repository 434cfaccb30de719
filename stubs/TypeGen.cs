/*
 * Stand-in for TypeGen (no registry serves it here): the attributes that mark types for TypeScript
 * export and the type-name converter interface that TypeGen calls.
 */
namespace TypeGen.Core.TypeAnnotations
{
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
  public class ExportTsInterfaceAttribute : Attribute
  {
    public string OutputDir { get; set; }
  }

  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
  public class TsOptionalAttribute : Attribute
  {
  }
}

namespace TypeGen.Core.Converters
{
  public interface ITypeNameConverter
  {
    string Convert(string name, Type type);
  }
}
