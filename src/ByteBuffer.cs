using System;
using System.Text;

namespace BrivaTia
{
	/// <summary>
	/// Growable random-access byte buffer, little-endian, used as both reader and writer of the
	/// binary records. ReadInt64 tells the current position on both sides; SeekInt64 and
	/// WriteInt64 move it. Real 8-byte integers go through ReadUInt64/WriteUInt64.
	/// Strings are an Int16 byte count followed by the bytes: UTF-8 when the buffer is made with
	/// true, Latin-1 (one byte per character) otherwise. Fixed-width text is always one byte per
	/// character. Reads past the end give zeros and empty strings.
	/// </summary>
	public class ByteBuffer : IIntegerReader, IIntegerWriter
	{
		private byte[] data;
		private int length;
		private int position;
		private readonly Encoding encoding;
		private static readonly Encoding SingleByte = Encoding.GetEncoding(28591);

		public ByteBuffer()
			: this(false)
		{
		}

		public ByteBuffer(bool unicode)
		{
			this.data = new byte[256];
			this.encoding = unicode ? (Encoding)new UTF8Encoding(false) : SingleByte;
		}

		/// <summary>
		/// Replaces the content with a copy of the bytes (null gives an empty buffer) and moves to
		/// the start.
		/// </summary>
		public void Load(byte[] bytes)
		{
			if (bytes == null)
			{
				bytes = new byte[0];
			}
			this.data = new byte[Math.Max(256, bytes.Length)];
			Array.Copy(bytes, this.data, bytes.Length);
			this.length = bytes.Length;
			this.position = 0;
		}

		public byte[] ToArray()
		{
			byte[] bytes = new byte[this.length];
			Array.Copy(this.data, bytes, this.length);
			return bytes;
		}

		public long ReadInt64()
		{
			return this.position;
		}

		public void SeekInt64(long value)
		{
			if (value < 0)
			{
				value = 0;
			}
			if (value > int.MaxValue)
			{
				value = int.MaxValue;
			}
			this.position = (int)value;
		}

		public void WriteInt64(long value)
		{
			this.SeekInt64(value);
		}

		private void Reserve(int count)
		{
			int end = this.position + count;
			if (end > this.data.Length)
			{
				int size = Math.Max(end, this.data.Length * 2);
				byte[] bigger = new byte[size];
				Array.Copy(this.data, bigger, this.length);
				this.data = bigger;
			}
			if (this.position > this.length)
			{
				// Writing after a seek past the end leaves zeros in the gap.
				Array.Clear(this.data, this.length, this.position - this.length);
			}
		}

		private void Put(byte[] bytes, int count)
		{
			this.Reserve(count);
			Array.Copy(bytes, 0, this.data, this.position, Math.Min(count, bytes.Length));
			if (bytes.Length < count)
			{
				Array.Clear(this.data, this.position + bytes.Length, count - bytes.Length);
			}
			this.position += count;
			if (this.position > this.length)
			{
				this.length = this.position;
			}
		}

		private byte[] Take(int count)
		{
			byte[] bytes = new byte[Math.Max(0, count)];
			int available = Math.Min(Math.Max(0, count), Math.Max(0, this.length - this.position));
			if (available > 0)
			{
				Array.Copy(this.data, this.position, bytes, 0, available);
			}
			this.position += Math.Max(0, count);
			return bytes;
		}

		public void WriteByte(byte value)
		{
			this.Put(new byte[] { value }, 1);
		}

		public void WriteInt16(short value)
		{
			this.Put(BitConverter.GetBytes(value), 2);
		}

		public void WriteInt32(int value)
		{
			this.Put(BitConverter.GetBytes(value), 4);
		}

		public void WriteUInt64(long value)
		{
			this.Put(BitConverter.GetBytes(value), 8);
		}

		public void WriteSingle(float value)
		{
			this.Put(BitConverter.GetBytes(value), 4);
		}

		public void WriteDouble(double value)
		{
			this.Put(BitConverter.GetBytes(value), 8);
		}

		public void WriteString(string value)
		{
			byte[] bytes = this.encoding.GetBytes(value ?? "");
			int count = Math.Min(bytes.Length, short.MaxValue);
			this.WriteInt16((short)count);
			this.Put(bytes, count);
		}

		/// <summary>
		/// The characters only, one byte each, with no length in front.
		/// </summary>
		public void WriteText(string value)
		{
			value = value ?? "";
			this.Put(SingleByte.GetBytes(value), value.Length);
		}

		/// <summary>
		/// Exactly count bytes: longer text is cut, shorter text is padded with zero bytes.
		/// </summary>
		public void WriteTextCount(string value, int count)
		{
			if (count <= 0)
			{
				return;
			}
			value = value ?? "";
			if (value.Length > count)
			{
				value = value.Substring(0, count);
			}
			this.Put(SingleByte.GetBytes(value), count);
		}

		public byte ReadByte()
		{
			return this.Take(1)[0];
		}

		public byte[] ReadBytes(int count)
		{
			return this.Take(count);
		}

		public short ReadInt16()
		{
			return BitConverter.ToInt16(this.Take(2), 0);
		}

		public short[] ReadInt16s(int count)
		{
			short[] values = new short[Math.Max(0, count)];
			for (int i = 0; i < values.Length; i++)
			{
				values[i] = this.ReadInt16();
			}
			return values;
		}

		public int ReadInt32()
		{
			return BitConverter.ToInt32(this.Take(4), 0);
		}

		public long ReadUInt64()
		{
			return BitConverter.ToInt64(this.Take(8), 0);
		}

		public float ReadSingle()
		{
			return BitConverter.ToSingle(this.Take(4), 0);
		}

		public double ReadDouble()
		{
			return BitConverter.ToDouble(this.Take(8), 0);
		}

		public string ReadString()
		{
			int count = this.ReadInt16();
			if (count <= 0)
			{
				return "";
			}
			return this.encoding.GetString(this.Take(count));
		}

		/// <summary>
		/// Exactly length bytes, one character each, nothing trimmed.
		/// </summary>
		public string ReadStringLength(short length)
		{
			if (length <= 0)
			{
				return "";
			}
			return SingleByte.GetString(this.Take(length));
		}
	}
}
