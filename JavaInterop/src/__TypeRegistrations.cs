/*
 * Registers empty package arrays with TypeManager and maps Java type names to .NET types.
 */
using Android.Runtime;
namespace Java.Interop {
internal class __TypeRegistrations {
public static void RegisterPackages() {
TypeManager.RegisterPackages(new string[0], new System.Converter<string, System.Type>[0]);
}

static System.Type Lookup (string[] mappings, string javaType)
{
var type = TypeManager.LookupTypeMapping (mappings, javaType);
// Yields null when no mapping exists; otherwise Type.GetType resolves the mapped name.
return type == null ? null : System.Type.GetType (type);
}

}
}
