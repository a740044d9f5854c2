using System;

namespace BrivaTia
{
    /// <summary>
    /// A marker entry of the version-0 source-definition record. Its content is no longer used: Process only
    /// checks the block header and steps over the block, so the records that follow stay aligned.
    /// </summary>
    public class LegacyMarkerRecord : ISampleProcessor
    {
        public int Process(IIntegerReader reader)
        {
            long start = reader.ReadInt64();
            int length = reader.ReadInt32();
            if (length <= 0)
            {
                return -1;
            }
            short version = reader.ReadInt16();
            reader.SeekInt64(start + length);
            return version < 0 ? -1 : 0;
        }
    }
}
