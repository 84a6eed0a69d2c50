using System;
using System.Text;

namespace syleto
{
	/// <summary>
	/// A string builder whose appends chain.
	/// </summary>
	internal class dmO
	{
		private StringBuilder builder = new StringBuilder();

		public dmO Uj(object value)
		{
			builder.Append(value);
			return this;
		}

		public char E(int index)
		{
			return builder[index];
		}

		// the length
		public int a()
		{
			return builder.Length;
		}

		public override string ToString()
		{
			return builder.ToString();
		}
	}
}
