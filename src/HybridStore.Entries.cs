namespace BrivaTia
{
    public partial class HybridStore
    {
        #region INTERNAL METHODS

        /// <summary>
        /// Unlike Contains, this checks the memory store only and ignores array and collection
        /// entries kept in the file.
        /// </summary>
        internal override bool Exists(ConfigKey key)
        {
            // call our helper to do it
            return this.memoryStore.Exists(key);
        }
        /// <summary>
        /// All internal accessors below go to the memory store only, never to the file store.
        /// </summary>
        internal override string ReadString(ConfigKey key)
        {
            // call our helper to do it
            return this.memoryStore.ReadTypeName(key);
        }
        internal override int ReadSize(ConfigKey key)
        {
            // call our helper to do it
            return this.memoryStore.ReadMajorVersion(key);
        }
        internal override int ReadCount(ConfigKey key)
        {
            // call our helper to do it
            return this.memoryStore.ReadMinorVersion(key);
        }
        internal override bool IsEmptyEntry(ConfigKey key)
        {
            // call our helper to do it
            return this.memoryStore.IsReference(key);
        }
        internal override ConfigKey ResolveKey(ConfigKey key)
        {
            // call our helper to do it
            return this.memoryStore.ResolveReference(key);
        }
        /// <summary>
        /// Used by the array readers to recognise the marker left by putting a null array.
        /// </summary>
        internal override bool IsNullEntry(ConfigKey key)
        {
            // call our helper to do it
            return this.memoryStore.IsNullEntry(key);
        }
        internal override void WriteString(ConfigKey key, string value)
        {
            // call our helper to do it
            this.memoryStore.WriteTypeName(key, value);
        }
        internal override void WriteInt(ConfigKey key, int value)
        {
            // call our helper to do it
            this.memoryStore.WriteMajorVersion(key, value);
        }
        internal override void WriteSize(ConfigKey key, int value)
        {
            // call our helper to do it
            this.memoryStore.WriteMinorVersion(key, value);
        }
        internal override void WriteLabel(ConfigKey key, string value)
        {
            // call our helper to do it
            this.memoryStore.WriteReference(key, value);
        }
        /// <summary>
        /// Writes the same null marker that putting a null array leaves, so array reads of this key
        /// return null.
        /// </summary>
        internal override void WriteNull(ConfigKey key)
        {
            // call our helper to do it
            this.memoryStore.WriteNull(key);
        }
        /// <summary>
        /// Always true for this store, since its data can be written back to the file.
        /// </summary>
        internal override bool IsPersistent
        {
            get { return true; }
        }
        #endregion
    }
}
