using TypeGen.Core.Converters;

namespace Talvoria.Optimizely.CMS.Plugin;

public class NameConverter : ITypeNameConverter
{
    public string Convert(string name, Type type)
    {
        if (type.IsClass || type.IsInterface)
        {
            return $"I{name}";
        }
        if (type.IsEnum)
        {
            return $"{name}Enum";
        }
        return name;
    }
}
