/*
 * Keeps a list of loudspeaker channels with unique numeric ids, the loaded speaker item they all
 * refer to, and a selection. Open loads that item, and serialising, restoring and resetting a
 * channel all read it. A channel's configuration is saved as a byte payload placed at offset 4 of
 * a buffer sized by GetSize and filled by CopyPayload. Restore accepts the payload only if its
 * signature, file path and name match the current item; otherwise it resets the channel from the
 * loaded item.
 */
using System;

namespace BrivaTia {
	
	public class Workspace {
		
		/// <summary>
		/// Channel ids run from 1 up to this value, which also caps the number of channels.
		/// </summary>
		private const int MaxChannels = 10000;
		private int index;
		private ChannelList items;
		private LoudspeakerChannel selected;
		private SpeakerItem loaded;
		private Environment2 engine;
		private int revision;
		private string label = "";
		
		public Workspace() {
			items = new ChannelList();
			// Builds the engine on the Hann entry of Catalog.
			Spectrum spectrum = Catalog.Get(Catalog.CatalogKind.Hann);
			engine = new Environment2(new BaseEnvironment(), spectrum);
		}
		
		public int Index {
			get {
				return index;
			}
			
			set {
				index = value;
			}
		}
		
		public ChannelList Items {
			get {
				return items;
			}
			
			set {
				items = value;
			}
		}
		
		public LoudspeakerChannel Selected {
			get {
				return selected;
			}
			
			set {
				selected = value;
			}
		}
		
		public SpeakerItem Loaded {
			get {
				return loaded;
			}
			
			set {
				loaded = value;
			}
		}
		
		public Environment2 Engine {
			get {
				return engine;
			}
			
			set {
				engine = value;
			}
		}
		
		public int Revision {
			get {
				return revision;
			}
			
			set {
				revision = value;
			}
		}
		
		public string Label {
			get {
				return label;
			}
			
			set {
				label = value;
			}
		}
		
		/// <summary>
		/// While any channel exists, loading is skipped and 0 is returned with the current item
		/// kept. A failed load returns -1 and also keeps it.
		/// </summary>
		public int Open(string fileName) {
			if (items.Count > 0)
				return 0;
			
			SpeakerItem item = null;
			if (!SpeakerItemLoader.TryLoad(fileName, out item))
				return -1;
			loaded = item;
			loaded.Set.LinkFilterGroups();
			return 0;
		}
		
		/// <summary>
		/// The layout is marker 0, version 0, the signature, the loaded item's file path and name,
		/// then the array configuration. Restore reads the same sequence.
		/// </summary>
		private byte[] SerializeChannel(LoudspeakerChannel channel) {
			ByteBuffer buffer = new ByteBuffer(true);
			buffer.WriteInt16(0);
			buffer.WriteInt16(0);
			string signature = "EASELGen1";
			buffer.WriteString(signature);
			buffer.WriteString(loaded.FilePath);
			buffer.WriteString(loaded.Name);
			channel.Presenter.SpeakerArray.Configuration.Write(buffer);
			return buffer.ToArray();
		}
		
		/// <summary>
		/// Returns the payload size in 4-byte words rounded up, plus one word for the 4 bytes that
		/// CopyPayload and Restore skip. Example: 10 bytes gives remainder 2, so (10 - 2) / 4 + 1 =
		/// 3 words, and 4 is returned.
		/// </summary>
		public int GetSize(LoudspeakerChannel channel) {
			int size = this.SerializeChannel(channel).Length;
			int remainder = size % 4;
			if (remainder == 0)
				size /= 4;
			else
				size = (size - remainder) / 4 + 1;
			return size + 1;
		}
		
		/// <summary>
		/// target must hold at least 4 + payload length bytes, which an array of GetSize(channel) *
		/// 4 bytes does.
		/// </summary>
		public void CopyPayload(LoudspeakerChannel channel, byte[] target) {
			byte[] payload = this.SerializeChannel(channel);
			for (int offset = 0; offset < payload.Length; offset++) {
				target[4 + offset] = payload[offset];
			}
		}
		
		/// <summary>
		/// Every failed check resets the channel from the loaded item instead of reporting an
		/// error, so this method always returns 0.
		/// </summary>
		public int Restore(LoudspeakerChannel channel, byte[] data) {
			ByteBuffer buffer = new ByteBuffer(true);
			buffer.Load(data);
			buffer.SeekInt64(4L);
			short marker = buffer.ReadInt16();
			if (marker != 0) {
				this.ResetChannel(channel);
				return 0;
			}
			
			short version = buffer.ReadInt16();
			if (version < 0) {
				this.ResetChannel(channel);
				return 0;
			}
			
			string signature = buffer.ReadString();
			// The signature must equal the one SerializeChannel writes.
			if (signature != "EASELGen1") {
				this.ResetChannel(channel);
				return 0;
			}
			
			string filePath = buffer.ReadString();
			if (filePath != loaded.FilePath) {
				this.ResetChannel(channel);
				return 0;
			}
			
			string name = buffer.ReadString();
			if (name != loaded.Name) {
				this.ResetChannel(channel);
				return 0;
			}
			
			TrackSequence configuration = new TrackSequence();
			if (configuration.Process(buffer) != 0) {
				this.ResetChannel(channel);
				return 0;
			}
			
			string message;
			// Checks the parsed configuration against the loaded item. Only on success are the
			// recalculation and redraw request done here.
			if (!channel.Presenter.SpeakerArray.ValidateConfiguration(loaded, configuration, out message)) {
				this.ResetChannel(channel);
				return 0;
			}
			
			channel.Presenter.SpeakerArray.Recalculate(loaded);
			channel.Presenter.RaiseRedrawRequested();
			return 0;
		}
		
		/// <summary>
		/// Updates the channel's array from the loaded item, then recalculates it.
		/// </summary>
		private int ResetChannel(LoudspeakerChannel channel) {
			SpeakerArray3 array = channel.Presenter.SpeakerArray;
			array.UpdateFromRequest(loaded);
			channel.Presenter.SpeakerArray.Recalculate(loaded);
			return 0;
		}
		
		public int Confirm(LoudspeakerChannel channel) {
			System.Windows.Forms.MessageBox.Show("Dialog");
			channel.Presenter.SpeakerArray.Recalculate(loaded);
			return 0;
		}
		
		/// <summary>
		/// Returns -1 when the list is full. Otherwise it takes the lowest unused id (existing ids
		/// 1, 2 and 4 give 3), adds the channel, resets it from the loaded item and requests a
		/// redraw.
		/// </summary>
		public int AddItem() {
			if (items.Count == MaxChannels)
				return -1;
			
			int id = 1;
			while (id <= MaxChannels) {
				if (items.IndexOfId(id) == -1)
					break;
				id++;
			}
			
			LoudspeakerChannel channel = new LoudspeakerChannel();
			channel.Id = id;
			items.Add(channel);
			this.ResetChannel(channel);
			channel.Presenter.RaiseRedrawRequested();
			return id;
		}
		
		/// <summary>
		/// Ids above the cap are rejected before any lookup, and on any failure the previous
		/// selection is kept.
		/// </summary>
		public int Select(int id) {
			if (id > MaxChannels)
				return -1;
			
			int position = items.IndexOfId(id);
			if (position == -1)
				return -1;
			selected = items[position];
			return 0;
		}
		
		/// <summary>
		/// Returns -1 when nothing is selected or the selected channel is no longer in the list. On
		/// success the selection is cleared.
		/// </summary>
		public int RemoveSelected() {
			if (selected == null)
				return -1;
			
			int position = items.IndexOfId(selected.Id);
			if (position == -1)
				return -1;
			items.RemoveAt(position);
			selected = null;
			return 0;
		}
	}
}
