using System;

namespace BrivaTia
{
    /// <summary>
    /// One line-array document opened from a library: the array (Layout) with its boxes and
    /// frame, and the change tracker (StateManager) through which every change to it runs as one
    /// atomic command. The array is registered with the tracker at once, so subscriptions made
    /// later start out with the array, its boxes, its frame and the boxes' inputs.
    /// </summary>
    public class Document
    {
        private readonly ChangeTracker stateManager = new ChangeTracker();
        private readonly ArraySource layout;
        private readonly byte[] id = Guid.NewGuid().ToByteArray();

        internal Document(SessionLoader loader)
        {
            this.layout = new ArraySource(loader);
            this.stateManager.AddObject(this.layout);
        }

        /// <summary>
        /// Identifies this document among the documents opened in one session.
        /// </summary>
        public byte[] Id
        {
            get
            {
                return (byte[])this.id.Clone();
            }
        }

        public ChangeTracker StateManager
        {
            get
            {
                return this.stateManager;
            }
        }

        public IStreamSource Layout
        {
            get
            {
                return this.layout;
            }
        }

        /// <summary>
        /// The box at the given position of the array, counted from the frame.
        /// </summary>
        public IAnalysisResult GetCabinet(int index)
        {
            return this.layout.Buffer.Results[index];
        }
    }
}
