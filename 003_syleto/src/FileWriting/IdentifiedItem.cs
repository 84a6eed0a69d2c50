/*
 * Item whose id and name go unchanged to ItemBase's constructor.
 */
namespace FileWriting
{
	internal sealed class IdentifiedItem : ItemBase
	{
		public IdentifiedItem(int id, string name) : base(id, name)
		{
		}
	}
}
