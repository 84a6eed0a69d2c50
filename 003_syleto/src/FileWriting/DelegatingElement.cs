/*
 * Wraps one inner element and forwards readiness, label and visitor calls straight to it, while
 * the results of Resolve and Find pass through two abstract hooks so subclasses can adjust them.
 * The wrapped element is exposed as a cached one-item list.
 */
namespace FileWriting
{


    internal abstract class DelegatingElement : ElementBase
    {
        private Element inner;
        private ElementList<Element> elements;

        protected DelegatingElement(string name, Config config) : base(name, config)
        {
        }

        public override void ReplaceWrapped(Element oldElement, Element newElement)
        {
            // The new element always becomes the inner one, whatever oldElement was; the list is
            // cleared so the next GetElements rebuilds it.
            this.inner = newElement;
            this.elements = null;
        }

        public override ElementList<Element> GetElements()
        {
            if (this.elements != null)
            {
                return this.elements;
            }
            // With no inner element set, nothing is cached and null is returned.
            if (this.inner != null)
            {
                this.elements = new ElementList<Element>();
                this.elements.Add(this.inner);
            }
            return this.elements;
        }

        public override bool IsReady()
        {
            return this.inner.IsReady();
        }

        public override string GetLabel()
        {
            return this.inner.GetLabel();
        }

        public override void Accept(Visitor visitor)
        {
            this.inner.Accept(visitor);
        }

        public override Node Resolve(Query query)
        {
            // Resolve results go to ProcessPrimary, Find results to ProcessSecondary.
            return this.ProcessPrimary(this.inner.Resolve(query));
        }

        public override Node Find(Query query)
        {
            return this.ProcessSecondary(this.inner.Find(query));
        }

        protected abstract Node ProcessPrimary(Node node);

        protected abstract Node ProcessSecondary(Node node);
    }
}
