/*
 * Declares an empty internal sealed class with no members.
 */
namespace syleto
{
	internal sealed class LmO {
	}
}
