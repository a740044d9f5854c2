/*
 * Abstract base for configuration nodes. It fixes a required flag, a hidden flag and a description
 * at construction and exposes them read-only. Subclasses supply Apply, Resolve, and Merge with
 * another IMergeable.
 */
namespace BrivaTia
{
    public abstract class ConfigurableNode : IMergeable
    {
        private readonly bool mIsRequired;
        private readonly bool mIsHidden;
        private readonly string mDescription;

        public bool IsRequired { get { return this.mIsRequired; } }
        public bool IsHidden { get { return this.mIsHidden; } }
        public string Description { get { return this.mDescription; } }

        protected ConfigurableNode(bool isRequired, bool isHidden, string description)
        {
            mIsRequired = isRequired;
            mIsHidden = isHidden;
            this.mDescription = description;
        }

        public abstract void Apply ();
        public abstract IMergeable Merge (IMergeable other);
        public abstract object Resolve();
    }
}
