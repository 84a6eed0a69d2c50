/*
 * Returns a new Zu for the resource when option is zero, null for other non-Distributed options,
 * and throws LC for Distributed.
 */
namespace syleto
{
	internal sealed class Zm
	{
        internal static ZW i(string resource, Zv option)
        {
			ZW rLock;
			Zv obj = option;
			if (obj == 0)
			{
				rLock = new Zu(resource);
			}
			else
			{
				if (obj != Zv.Distributed)
				{
					rLock = null;
				}
				else
				{
                    throw new LC("NotImplemented", "This feature is not yet implemented.");
				}
			}
			return rLock;
		}
	}
}
