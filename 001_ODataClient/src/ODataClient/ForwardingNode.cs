/*
 * Wraps a single child node and passes most calls straight to it, so label, leaf status and
 * visitor dispatch come from the child unchanged. Lookups differ: primary results go through
 * MapForward and secondary results through MapBackward, both supplied by subclasses. The child is
 * set only by Reattach, which also drops the cached child list.
 */
namespace ODataClient
{
    abstract class ForwardingNode : NamedItem
    {
        Node child;
        /// <summary>
        /// Cached one-element list holding child, built lazily by GetChildren.
        /// </summary>
        EntryCollection<Node> children;

        protected ForwardingNode(string name, Context context)
            : base(name, context)
        {
        }

        abstract protected Handle MapForward(Handle handle);
        abstract protected Handle MapBackward(Handle handle);

        public override void Reattach(Node oldChild, Node newChild)
        {
            child = newChild;
            // Clearing the cache keeps GetChildren from returning the previous child.
            children = null;
        }

        public override EntryCollection<Node> GetChildren()
        {
            EntryCollection<Node> result;
            bool missing = children == null;

            if (!missing)
            {
                result = children;
            }
            else
            {
                // With no child set, children stays null and null is returned.
                missing = child == null;
                if (!missing)
                {
                    children = new EntryCollection<Node>();
                    children.Add(child);
                }
                result = children;
            }
            return result;
        }

        public override bool IsLeaf()
        {
            // Reattach must have set a child first, since child is dereferenced without a check.
            bool result = child.IsLeaf();
            return result;
        }

        public override string GetLabel()
        {
            string result = child.GetLabel();
            return result;
        }

        public override void Accept(Visitor visitor)
        {
            child.Accept(visitor);
        }

        public override Handle LookupPrimary(Query query)
        {
            Handle result = MapForward(child.LookupPrimary(query));
            return result;
        }

        public override Handle LookupSecondary(Query query)
        {
            // Unlike LookupPrimary, the child's handle is mapped backward here.
            Handle result = MapBackward(child.LookupSecondary(query));
            return result;
        }
    }
}
