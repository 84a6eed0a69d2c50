namespace ODataClient {
	/// <summary>
	/// The table a statement names: j / GetName its name as written. A SELECT (RequestContext2) is
	/// itself the EntityType of its FROM table.
	/// </summary>
	internal class EntityType {
		private string name;

		public EntityType(string name) {
			this.name = name;
		}

		public string j() {
			return name;
		}

		public string GetName() {
			return j();
		}
	}
}
