using System;

namespace syleto
{
	/// <summary>
	/// A message catalog: gives the text for a key in a language.
	/// </summary>
	internal interface di
	{
		string P(string language, string key);
	}
}
