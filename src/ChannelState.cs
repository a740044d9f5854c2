/*
 * Holds a channel kind together with a QuantizedSequence and lets the pair be copied, serialized
 * and read back. Configure builds a fresh sequence, and CopyTo and Clone hand the target
 * processor.Clone() rather than the same reference. Write emits a zero major and minor version
 * inside a ByteWriterScope and then the sequence. Process reads a header giving a start position
 * and a byte length. It then checks the version and, whenever length is positive, leaves the
 * reader at start + length whether the body was accepted or not.
 */
using S3.Acoustic.LoudspeakerBalloon;

namespace BrivaTia
{
    public class ChannelState : ISampleProcessor, ISampleWriter, IBoxed
    {
        private ChannelState.ChannelKind kind;
        private QuantizedSequence processor;

        /// <summary>
        /// Leaves both fields unset; Clone relies on CopyTo to fill them straight after
        /// construction.
        /// </summary>
        private ChannelState()
        { }

        public ChannelState(ChannelState.ChannelKind channelKind, QuantizedSequence.SequenceSettings settings, int count)
        {
            Configure(channelKind, settings, count);
        }

        public void Configure(ChannelState.ChannelKind channelKind, QuantizedSequence.SequenceSettings settings, int count)
        {
            kind = channelKind;
            processor = new QuantizedSequence(settings, count);
        }

        public void CopyTo(ChannelState target)
        {
            // Assigns through the properties, so a subclass-free target gets the same kind and a
            // cloned sequence without running Configure.
            target.Kind = kind;
            target.Processor = processor.Clone();
        }

        public ChannelState Clone()
        {
            var copy = new ChannelState();
            CopyTo(copy);
            return copy;
        }

        public ChannelState.ChannelKind Kind
        {
            get
            {
                return kind;
            }

            set
            {
                kind = value;
            }
        }
        public QuantizedSequence Processor
        {
            get
            {
                return processor;
            }

            set
            {
                processor = value;
            }
        }

        public void Write(IIntegerWriter writer)
        {
            // Begin and End bracket the body so the scope can frame the versioned payload that
            // Process later skips by length.
            var scope = new ByteWriterScope(writer);

            scope.Begin(); {
                const short version = 0; const short minorVersion = 0;
                writer.WriteInt16(version);
                writer.WriteInt16(minorVersion);
                processor.Write(writer);
            }
            scope.End();
        }

        /// <summary>
        /// Returns 0 on success and -1 on any rejection.
        /// </summary>
        public int Process(IIntegerReader reader)
        {
            var start = reader.ReadInt64();
            var length = reader.ReadInt32();

            // A zero or negative length returns before any seek, so the reader stays just after
            // the header.
            if (length <= 0) { return (-1); }
            var version = reader.ReadInt16();
            // Only version 0 is accepted. Any other value skips the whole block and fails.
            if (version < 0 || version > 0)
            {
                reader.SeekInt64(start + length); return (-1);
            }
            var minorVersion = reader.ReadInt16();
            // A negative minor version skips the sequence body entirely yet still returns 0 after
            // the seek below. A non-zero result from the sequence is turned into -1.
            if (minorVersion >= 0 && processor.Process(reader) != 0) { reader.SeekInt64(start + length); return (-1); }

            // Re-seeking to start + length keeps the reader aligned even if the sequence consumed
            // fewer or more bytes than the block holds.
            reader.SeekInt64(start + length);
            return 0x00;
        }

        object IBoxed.GetValue()
        {
            return Clone();
        }

        public enum ChannelKind : int
        {
            Primary = 0,
            Secondary = 1,
        }
    }
}
