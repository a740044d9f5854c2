/*
 * Holds a named configuration with a CloneableRecord of items, stored in the same record framing
 * as Box but at version 0, with two names and the items. Translation and validation calls go to
 * each item in turn. Box reaches this class through ApplySecondary and ValidateOtherItems.
 */
namespace BrivaTia {
	public class InputConfiguration : ISampleProcessor, ISampleWriter, IBoxed, IEditable, INamedValue, IDisplayable {
		
		private string name4 = "";
		private string name = "";
		private CloneableRecord items = new CloneableRecord();
		
		public InputConfiguration() {
		}
		
		public InputConfiguration(string name, string name4) {
			this.name = name;
			this.name4 = name4;
		}
		
		/// <summary>
		/// The copy gets items.Clone() rather than this instance's record; the name strings are
		/// assigned as they are.
		/// </summary>
		public InputConfiguration Copy() {
			InputConfiguration copy = new InputConfiguration();
			copy.Name4 = name4;
			copy.Name = name;
			copy.Items = items.Clone();
			return copy;
		}
		
		public string Name4 {
			get {
				return name4;
			}
			
			set {
				name4 = value;
			}
		}
		
		public string Name {
			get {
				return name;
			}
			
			set {
				name = value;
			}
		}
		
		public CloneableRecord Items {
			get {
				return items;
			}
			
			set {
				items = value;
			}
		}
		
		public void ApplyPrimary(string restoreTranslation, string toTranslate) {
			for (int index = 0; index < items.Count; index++) {
				InputItem item = items[index];
				item.ApplyPrimary(restoreTranslation, toTranslate);
			}
		}
		
		public void ApplySecondary(string restoreTranslation, string toTranslate) {
			for (int index = 0; index < items.Count; index++) {
				InputItem item = items[index];
				item.ApplySecondary(restoreTranslation, toTranslate);
			}
		}
		
		/// <summary>
		/// Returns at the first item whose Validate fails, prefixing that item's message with this
		/// configuration's name. With no items, or all passing, message is empty.
		/// </summary>
		public bool ValidateItems(string key, out string message) {
			for (int index = 0; index < items.Count; index++) {
				if (!items[index].Validate(key, out message)) {
					message = "Input Configuration " + name + ": " + message;
					return false;
				}
			}
			
			message = "";
			return true;
		}
		
		/// <summary>
		/// Works like ValidateItems but calls ValidateOther on each item; Box.Validate uses this
		/// method.
		/// </summary>
		public bool ValidateOtherItems(string key, out string message) {
			for (int index = 0; index < items.Count; index++) {
				if (!items[index].ValidateOther(key, out message)) {
					message = "Input Configuration " + name + ": " + message;
					return false;
				}
			}
			
			message = "";
			return true;
		}
		
		/// <summary>
		/// Uses the same framing as Box.Process: a 64-bit position, a 32-bit length, marker 0 and a
		/// version. Any exit after a positive length seeks to position + length. Every version from
		/// 0 up reads the names and the items.
		/// </summary>
		public int Process(IIntegerReader reader) {
			long position = reader.ReadInt64();
			int length = reader.ReadInt32();
			if (!(length > 0))
				return -1;
			
			short marker = reader.ReadInt16();
			if (marker < 0 || marker > 0) {
				reader.SeekInt64(position + length);
				return -1;
			}
			
			short version = reader.ReadInt16();
			if (version >= 0) {
				name4 = reader.ReadString();
				name = reader.ReadString();
				if (items.Process(reader) != 0) {
					reader.SeekInt64(position + length);
					return -1;
				}
			}
			
			reader.SeekInt64(position + length);
			return 0;
		}
		
		/// <summary>
		/// Writes marker 0 and version 0, then the fields in the order Process reads them.
		/// </summary>
		public void Write(IIntegerWriter writer) {
			ByteWriterScope scope = new ByteWriterScope(writer);
			scope.Begin();
			writer.WriteInt16(0);
			writer.WriteInt16(0);
			writer.WriteString(name4);
			writer.WriteString(name);
			items.Write(writer);
			scope.End();
		}
		
		/// <summary>
		/// Hands out a copy so callers do not share this instance.
		/// </summary>
		object IBoxed.GetValue() {
			return this.Copy();
		}
	}
}
