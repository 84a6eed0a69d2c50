using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace System.Data.CData.APIServer {
/// <summary>
/// The parameters of an APIServerCommand, in order; looked up by name ignoring case.
/// </summary>
public class APIServerParameterCollection : DbParameterCollection {
  private List<APIServerParameter> parameters = new List<APIServerParameter>();
  private object syncRoot = new object();

  public override int Count {
    get { return parameters.Count; }
  }

  public override object SyncRoot {
    get { return syncRoot; }
  }

  public APIServerParameter Add(string parameterName, object value) {
    APIServerParameter parameter = new APIServerParameter(parameterName, value);
    parameters.Add(parameter);
    return parameter;
  }

  public override int Add(object value) {
    parameters.Add((APIServerParameter)value);
    return parameters.Count - 1;
  }

  public override void AddRange(Array values) {
    foreach (object value in values) {
      Add(value);
    }
  }

  public override void Clear() {
    parameters.Clear();
  }

  public override bool Contains(object value) {
    return parameters.Contains(value as APIServerParameter);
  }

  public override bool Contains(string value) {
    return IndexOf(value) >= 0;
  }

  public override void CopyTo(Array array, int index) {
    ((ICollection)parameters).CopyTo(array, index);
  }

  public override IEnumerator GetEnumerator() {
    return parameters.GetEnumerator();
  }

  public override int IndexOf(object value) {
    return parameters.IndexOf(value as APIServerParameter);
  }

  public override int IndexOf(string parameterName) {
    for (int i = 0; i < parameters.Count; i++) {
      if (string.Equals(parameters[i].ParameterName, parameterName, StringComparison.OrdinalIgnoreCase)) {
        return i;
      }
    }
    return -1;
  }

  public override void Insert(int index, object value) {
    parameters.Insert(index, (APIServerParameter)value);
  }

  public override void Remove(object value) {
    parameters.Remove(value as APIServerParameter);
  }

  public override void RemoveAt(int index) {
    parameters.RemoveAt(index);
  }

  public override void RemoveAt(string parameterName) {
    int index = IndexOf(parameterName);
    if (index < 0) {
      throw new IndexOutOfRangeException(parameterName);
    }
    parameters.RemoveAt(index);
  }

  protected override DbParameter GetParameter(int index) {
    return parameters[index];
  }

  protected override DbParameter GetParameter(string parameterName) {
    int index = IndexOf(parameterName);
    if (index < 0) {
      throw new IndexOutOfRangeException(parameterName);
    }
    return parameters[index];
  }

  protected override void SetParameter(int index, DbParameter value) {
    parameters[index] = (APIServerParameter)value;
  }

  protected override void SetParameter(string parameterName, DbParameter value) {
    int index = IndexOf(parameterName);
    if (index < 0) {
      throw new IndexOutOfRangeException(parameterName);
    }
    parameters[index] = (APIServerParameter)value;
  }
}
}
