using System;

namespace ZenraRa {
/// <summary>
/// The values a builder option accepts, as one comma-separated list; the grid offers them through
/// APIServerConnectionStringBuilderConverter.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class CandidateValueAttribute : Attribute {
  private string values;

  public CandidateValueAttribute(string values) {
    this.values = values;
  }

  public string[] GetValues() {
    return values.Split(',');
  }
}
}
