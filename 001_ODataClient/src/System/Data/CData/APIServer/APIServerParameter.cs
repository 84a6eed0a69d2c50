using System;
using System.Data;
using System.Data.Common;

namespace System.Data.CData.APIServer {
/// <summary>
/// A command parameter. Its internal name, the one the statement knows it by, is its name without
/// the leading '@'.
/// </summary>
public class APIServerParameter : DbParameter, ICloneable {
  private string name = "";
  private string sourceColumn = "";
  private object value;
  private DbType dbType = DbType.Object;
  private ParameterDirection direction = ParameterDirection.Input;
  private bool isNullable;
  private int size;
  private bool sourceColumnNullMapping;
  private DataRowVersion sourceVersion = DataRowVersion.Current;

  public APIServerParameter() {
  }

  public APIServerParameter(string name, DbType dbType) {
    this.name = name;
    this.dbType = dbType;
  }

  public APIServerParameter(string name, object value) {
    this.name = name;
    this.value = value;
  }

  public override DbType DbType {
    get { return dbType; }
    set { dbType = value; }
  }

  public override ParameterDirection Direction {
    get { return direction; }
    set { direction = value; }
  }

  public override bool IsNullable {
    get { return isNullable; }
    set { isNullable = value; }
  }

  public override string ParameterName {
    get { return name; }
    set { name = value ?? ""; }
  }

  public override int Size {
    get { return size; }
    set { size = value; }
  }

  public override string SourceColumn {
    get { return sourceColumn; }
    set { sourceColumn = value ?? ""; }
  }

  public override bool SourceColumnNullMapping {
    get { return sourceColumnNullMapping; }
    set { sourceColumnNullMapping = value; }
  }

  public override DataRowVersion SourceVersion {
    get { return sourceVersion; }
    set { sourceVersion = value; }
  }

  public override object Value {
    get { return value; }
    set { this.value = value; }
  }

  public override void ResetDbType() {
    dbType = DbType.Object;
  }

  internal string GetInternalName() {
    return name.StartsWith("@") ? name.Substring(1) : name;
  }

  public APIServerParameter Clone() {
    APIServerParameter copy = (APIServerParameter)MemberwiseClone();
    return copy;
  }

  object ICloneable.Clone() {
    return Clone();
  }
}
}
