using System.Collections.Generic;

namespace ODataClient {
	/// <summary>
	/// What an operation runs with: its inputs (TU / GetInput, rl / GetInputs), the items the engine
	/// hands on ("connection", "query"), and its output rows: values are written to the current row
	/// (bY / Write / SetOutput / Set / SetValue) and the row is ended with rX / EndRow / Flush.
	/// An operation runs another one in a child context: IS / Query hands each child row to a
	/// callback, bT / Execute / ExecuteOperation / ExecuteOperationSync returns the child rows, bw /
	/// Process runs it for its side effects.
	/// </summary>
	internal class OperationContext {
		private ParameterSet inputs;
		private KeyedTypeMap<string, object> items;
		private ParameterSet output = new ParameterSet();
		private List<ParameterSet> rows = new List<ParameterSet>();
		private IQueryCallback callback = null;
		private OperationContext parent = null;

		public OperationContext(ParameterSet inputs, KeyedTypeMap<string, object> items) {
			this.inputs = inputs ?? new ParameterSet();
			this.items = items ?? new KeyedTypeMap<string, object>();
		}

		public string TU(string name) {
			return inputs.Get(name);
		}

		public string GetInput(string name) {
			return TU(name);
		}

		public string GetString(string name) {
			return TU(name);
		}

		/// <summary>
		/// An item the engine handed on ("connection"), else the input of that name.
		/// </summary>
		public object GetValue(string name) {
			object item = To(name);
			return item != null ? item : inputs.GetValue(name);
		}

		public int TC(string name) {
			return inputs.Count(name);
		}

		public string bb(string name, int index) {
			return inputs.GetAt(name, index);
		}

		public ParameterSet rl() {
			return inputs;
		}

		public ParameterSet GetInputs() {
			return inputs;
		}

		public ParameterSet re() {
			return new ParameterSet();
		}

		public ParameterSet CreateParameters() {
			return re();
		}

		public ParameterSet CreateParameterSet() {
			return re();
		}

		public object To(string name) {
			return items.c(name);
		}

		public object GetItem(string name) {
			return To(name);
		}

		public void bY(string name, object value) {
			output.Set(name, value);
		}

		public void Write(string name, object value) {
			bY(name, value);
		}

		public void SetOutput(string name, object value) {
			bY(name, value);
		}

		public void Set(string name, object value) {
			bY(name, value);
		}

		public void SetValue(string name, object value) {
			bY(name, value);
		}

		public ParameterSet rC() {
			return output;
		}

		public ParameterSet Output() {
			return output;
		}

		/// <summary>
		/// Ends the current row. Under Query the row becomes the caller's current row and is handed
		/// to its callback, which may add values and end it in turn; a row the callback does not end
		/// is dropped.
		/// </summary>
		public void rX() {
			ParameterSet row = output;
			output = new ParameterSet();
			if (callback != null) {
				parent.output = row;
				callback.HandleNextPage(row);
				if (parent.output == row) {
					parent.output = new ParameterSet();
				}
			} else {
				rows.Add(row);
			}
		}

		public void EndRow() {
			rX();
		}

		public void Flush() {
			rX();
		}

		public void IS(IOperation operation, ParameterSet parameters, IQueryCallback rowCallback) {
			OperationContext child = new OperationContext(parameters, items);
			child.parent = this;
			child.callback = rowCallback;
			operation.Execute(child);
		}

		public void Query(IOperation operation, ParameterSet parameters, IQueryCallback rowCallback) {
			IS(operation, parameters, rowCallback);
		}

		public ParameterSet[] bT(IOperation operation, ParameterSet parameters) {
			OperationContext child = new OperationContext(parameters, items);
			operation.Execute(child);
			return child.rows.ToArray();
		}

		public ParameterSet[] Execute(IOperation operation, ParameterSet parameters) {
			return bT(operation, parameters);
		}

		public ParameterSet[] ExecuteOperation(IOperation operation, ParameterSet parameters) {
			return bT(operation, parameters);
		}

		public ParameterSet[] ExecuteOperationSync(IOperation operation, ParameterSet parameters) {
			return bT(operation, parameters);
		}

		public void bw(IOperation operation, ParameterSet parameters) {
			bT(operation, parameters);
		}

		public void Process(IOperation operation, ParameterSet parameters) {
			bT(operation, parameters);
		}
	}
}
