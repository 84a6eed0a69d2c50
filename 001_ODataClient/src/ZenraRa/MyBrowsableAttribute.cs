using System;

namespace ZenraRa {
/// <summary>
/// Marks the builder options shown in the short list of the grid (APIServerConnectionStringBuilderPropertySorter).
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class MyBrowsableAttribute : Attribute {
}
}
