using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace AppService;

/// <summary>
/// Which sources the info/sources endpoint lists.
/// </summary>
[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum SourceFilter
{
    [EnumMember(Value = @"All")]
    All = 1,

    [EnumMember(Value = @"Allowed")]
    Allowed = 2,
}
