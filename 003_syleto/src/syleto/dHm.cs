using System;

namespace syleto
{
	/// <summary>
	/// An option as "name=value" (sets it) or "name" (reads it).
	/// </summary>
	internal sealed class dHm
	{
		private string name;
		private string value;

		public dHm(string option)
		{
			int index = option.IndexOf('=');
			if (index < 0)
			{
				this.name = option.Trim();
			}
			else
			{
				this.name = option.Substring(0, index).Trim();
				this.value = option.Substring(index + 1);
			}
		}

		// is it the option of that name
		public bool R(string optionName)
		{
			return ib.dk(name, optionName);
		}

		// is it a read
		public bool W()
		{
			return value == null;
		}

		// the value as a boolean
		public bool H()
		{
			return ib.J(value, false);
		}

		// the name
		public string J()
		{
			return name;
		}

		// the value
		public string V()
		{
			return value;
		}
	}
}
