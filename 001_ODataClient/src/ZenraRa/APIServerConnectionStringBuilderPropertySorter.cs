using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ZenraRa {
/// <summary>
/// Gives the grid the builder's options in the order of their display names, the options marked
/// MyBrowsable first.
/// </summary>
public class APIServerConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
  public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
    return true;
  }

  public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
    PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value, attributes);
    List<string> names = new List<string>();
    List<string> others = new List<string>();
    foreach (PropertyDescriptor property in properties) {
      (property.Attributes[typeof(MyBrowsableAttribute)] != null ? names : others).Add(property.Name);
    }
    Comparison<string> byDisplayName = (a, b) => string.Compare(properties[a].DisplayName, properties[b].DisplayName, StringComparison.OrdinalIgnoreCase);
    names.Sort(byDisplayName);
    others.Sort(byDisplayName);
    names.AddRange(others);
    return properties.Sort(names.ToArray());
  }
}
}
