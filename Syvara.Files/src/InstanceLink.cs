/*
 * A stored reference to another record. The default value means no link, and the linked record is
 * read only when Instance is first asked for, so records may refer to each other in a cycle.
 */
namespace Syvara.Files
{
    public struct InstanceLink<T>
        where T : Instance
    {
        private InstanceDescriptor descriptor;

        internal InstanceLink(InstanceDescriptor descriptor)
        {
            this.descriptor = descriptor;
        }

        public T Instance
        {
            get { return this.descriptor == null ? null : (T)this.descriptor.Instance; }
        }
    }
}
