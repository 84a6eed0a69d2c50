using System;
using System.ComponentModel;

namespace ZenraRa {
/// <summary>
/// Offers the values of the option's CandidateValue attribute as the grid's list; other text may
/// still be typed.
/// </summary>
public class APIServerConnectionStringBuilderConverter : StringConverter {
  public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
    return GetCandidates(context) != null;
  }

  public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) {
    return false;
  }

  public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
    CandidateValueAttribute candidates = GetCandidates(context);
    return new StandardValuesCollection(candidates == null ? new string[0] : candidates.GetValues());
  }

  private static CandidateValueAttribute GetCandidates(ITypeDescriptorContext context) {
    if (context == null || context.PropertyDescriptor == null) {
      return null;
    }
    return (CandidateValueAttribute)context.PropertyDescriptor.Attributes[typeof(CandidateValueAttribute)];
  }
}
}
