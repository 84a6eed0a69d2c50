namespace syleto
{
	/// <summary>
	///     Base of the packet writers that build their own byte buffer.
	/// </summary>
	internal interface LuT : Lup {
	}
}
