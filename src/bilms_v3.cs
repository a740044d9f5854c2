/*
 * Reads and writes flat binary records through IIntegerReader and IIntegerWriter. ModelFile holds
 * one large record of strings, counters, a variable-length int array and two 3x4 float matrices,
 * and ShapeFile holds a short header with two counts. ModelConverter passes frame lists through
 * FrameListFile. Each Process reads fields in a fixed order and each Write emits them in that same
 * order, so the two must change together or saved data stops reading back. The sample methods show
 * the call order: load bytes, parse a header, then parse records one after another from the same
 * position.
 */
using System;
using System.Collections.Generic;

namespace BrivaTia
{
    #region Type opg_Dump_Parser
    /// <summary>
    /// All fields live in one ModelData struct value, so the properties below read and write that
    /// field directly, and Process overwrites all of it.
    /// </summary>
    public class ModelFile : ISampleProcessor, ISampleWriter
    {
    	/// <summary>
    	/// Bit values for Flags; the five boolean properties below test the same values, written as
    	/// the literals 1, 2, 4, 8 and 16.
    	/// </summary>
    	public const int FlagBit0 = 1;
	    public const int FlagBit1 = 2;
	    public const int FlagBit2 = 4;
	    public const int FlagBit3 = 8;
	    public const int FlagBit4 = 16;
	    
	    public struct ModelData
	    {
	      	public string Name;
			public string Label;
			public int Kind;
			public int Flags;
			public string Code;
			public int Version;
			public float Scale;
			public string Owner;
			public int Count;
			public short Mode;
			public string Group;
			public int Index;
			public short Kind2;
			public string Comment;
			public int Rank;
			public string Notes;
			public int Order;
			public float Weight;
			public int Width;
			public int Height;
			public int Depth;
			public int Extent;
			public int[] Values;
			public int Left;
			public int Right;
			public string Header;
			public string Footer;
			public int Bias;
			public float[,] Matrix;
			public float[,] InverseMatrix;
			public byte Visibility;
			public string Description;
    	}

    	private ModelData data;
    	
    	// default constructor
    	public ModelFile()
    	{
      		// Sets five zero weights, empty strings except Owner and Group, and zero matrices, so
      		// a new instance has no null array or string field when written.
      		data.Values = new int[5];

			data.Name = "";
			data.Label = "";

			data.Code = "";

			data.Owner = "ABSORBER";
			data.Group = "ABSORBER";
			data.Comment = "";
			data.Notes = "";

			data.Header = "";
			data.Footer = "";

			data.Matrix = new float[3, 4];
			data.InverseMatrix = new float[3, 4];

			data.Description = "";
    	}
		

		/// <summary>
		/// Returns and replaces the Values array itself, not a copy; Write derives Extent and the
		/// written count from its length.
		/// </summary>
		public int[] Weights
		{
			get { return data.Values; }
			set { data.Values = value; }
		}
		

		// public data access
		public int Row
		{
			get { return data.Width; }
			set { data.Width = value; }
		}
		

		// public data access
		public int Column
		{
			get { return data.Height; }
			set { data.Height = value; }
		}
		

		// public data access
		public string Title
		{
			get { return data.Owner; }
			set { data.Owner = value; }
		}
		

		// public data access
		public string Tag
		{
			get { return data.Group; }
			set { data.Group = value; }
		}
		

		// representation invariant property
		public bool IsLocked
		{
			// Tests the lowest Flags bit; for example, Flags 5 makes this and IsSelected true and
			// IsVisible false.
			get { return (data.Flags & (1)) != 0; }
			set { data.Flags = SourceData.SetFlag(data.Flags, 1, value); }
		}
		
		// representation invariant property
		public bool IsVisible
		{
			get { return (data.Flags & (2)) != 0; }
			set { data.Flags = SourceData.SetFlag(data.Flags, 2, value); }
		}
		
		// representation invariant property
		public bool IsSelected
		{
			get { return (data.Flags & (4)) != 0; }
			set { data.Flags = SourceData.SetFlag(data.Flags, 4, value); }
		}
		
		// representation invariant property
		public bool IsEnabled
		{
			get { return (data.Flags & (8)) != 0; }
			set { data.Flags = SourceData.SetFlag(data.Flags, 8, value); }
		}

		// representation invariant property
		public bool IsMarked
		{
			get { return (data.Flags & (16)) != 0; }
			set { data.Flags = SourceData.SetFlag(data.Flags, 16, value); }
		}
		

		// public data access
		public int Level
		{
			get { return data.Depth; }
			set { data.Depth = value; }
		}
		

		/// <summary>
		/// Fills every field in stream order and always returns 0.
		/// </summary>
		public int Process(IIntegerReader h)
		{
			data.Name = h.ReadString();

			data.Label = h.ReadString();

			data.Kind = h.ReadInt32();

			data.Flags = h.ReadInt32();
			data.Code = h.ReadString();
			data.Version = h.ReadInt32();
			data.Scale = h.ReadSingle();
			data.Owner = h.ReadString();
			data.Count = h.ReadInt32();
			data.Mode = (short)h.ReadInt16();
			data.Group = h.ReadString();
			data.Index = h.ReadInt32();
			data.Kind2 = (short)h.ReadInt16();
			data.Comment = h.ReadString();
			data.Rank = h.ReadInt32();
			data.Notes = h.ReadString();
			data.Order = h.ReadInt32();
			data.Weight = h.ReadSingle();
			data.Width = h.ReadInt32();
			data.Height = h.ReadInt32();
			data.Depth = h.ReadInt32();
			// Extent is stored as read, but Write recomputes it rather than keeping it.
			data.Extent = h.ReadInt32();

			// A positive revision introduces a count, one ignored int and that many values; zero
			// or negative means no values follow, and the array becomes empty.
			short rev = h.ReadInt16();
			if (rev > 0)
			{
				int cnt = h.ReadInt32();
				h.ReadInt32();
				List<int> values = new List<int>();
				for (int i = 0; i < cnt; i++)
				{
					values.Add(h.ReadInt32());
				}
				data.Values = values.ToArray();
			}
			else
			{
				data.Values = new int[0];
			}

			data.Left = h.ReadInt32();
			data.Right = h.ReadInt32();
			data.Header = h.ReadString();
			data.Footer = h.ReadString();
			data.Bias = h.ReadInt32();

			// New arrays are allocated before filling, and the loops run column by column, so the
			// twelve floats land at [0,0], [1,0], [2,0], [0,1] and so on.
			data.Matrix = new float[3, 4];
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					data.Matrix[j, i] = h.ReadSingle();
				}
			}
			data.InverseMatrix = new float[3, 4];
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					data.InverseMatrix[j, i] = h.ReadSingle();
				}
			}

			data.Visibility = h.ReadByte();
			// Description takes a fixed length of 15 in the stream, which WriteTextCount matches
			// on the write side.
			data.Description = h.ReadStringLength(15);
			return 0;
		}

		public void Write(IIntegerWriter hc)
		{
			hc.WriteString(data.Name);

			hc.WriteString(data.Label);

			hc.WriteInt32(data.Kind);

			hc.WriteInt32(data.Flags);
			hc.WriteString(data.Code);
			hc.WriteInt32(data.Version);
			hc.WriteSingle(data.Scale);
			hc.WriteString(data.Owner);
			hc.WriteInt32(data.Count);
			hc.WriteInt16(data.Mode);
			hc.WriteString(data.Group);
			hc.WriteInt32(data.Index);
			hc.WriteInt16(data.Kind2);
			hc.WriteString(data.Comment);
			hc.WriteInt32(data.Rank);
			hc.WriteString(data.Notes);
			hc.WriteInt32(data.Order);
			hc.WriteSingle(data.Weight);
			hc.WriteInt32(data.Width);
			hc.WriteInt32(data.Height);
			hc.WriteInt32(data.Depth);

			// Extent is overwritten with the last index of Values before writing: five values give
			// 4, and an empty array gives -1.
			data.Extent = data.Values.Length - 1;
			hc.WriteInt32(data.Extent);

			// Always writes revision 1, then the count, then a zero for the int that Process
			// skips, so Process takes the values branch even when the count is 0.
			short rev = 1;
			hc.WriteInt16(rev);
			int cnt = data.Values.Length;
			hc.WriteInt32(cnt);
			int cnt2 = 0;
			hc.WriteInt32(cnt2);

			for (int i = 0; i < cnt; i++)
			{
				hc.WriteInt32(data.Values[i]);
			}

			hc.WriteInt32(data.Left);
			hc.WriteInt32(data.Right);
			hc.WriteString(data.Header);
			hc.WriteString(data.Footer);
			hc.WriteInt32(data.Bias);

			// Uses the same column-major order as Process, so a write followed by a read puts each
			// matrix element back in place.
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					hc.WriteSingle(data.Matrix[j, i]);
				}
			}
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					hc.WriteSingle(data.InverseMatrix[j, i]);
				}
			}

			hc.WriteByte(data.Visibility);
			hc.WriteTextCount(data.Description, 15);
		}
		
		// test method during initial implementation
		public static void LoadSample()
		{
			// read projectfile
			string path = "u:/EASE40Data/Amphitheatre-Arraytest/amphitheatre-arraytest.ffc";

			byte[] buf;
			FileStore2.TryReadAllBytes(path, out buf);

			ByteBuffer hsb = new ByteBuffer();
			hsb.Load(buf);
			// Parsing starts at offset 0, where the FileHeader supplies Entries.
			hsb.SeekInt64(0);

			FileHeader og = new FileHeader();
			og.Process(hsb);

			ModelFile iq = new ModelFile();
			iq.Process(hsb);

			// After the first record, Entries more are read into the same instance, each
			// overwriting the last, so Entries + 1 records are read and only the final one remains
			// in iq.
			for (int i = 0; i < og.Entries; i++)
			{
				iq.Process(hsb);
			}
		}
    }
    #endregion

    #region Type Dig_Format_Parser
    /// <summary>
    /// Unlike ModelFile, this fixed-layout header has no revision marker and no variable-length
    /// part.
    /// </summary>
    public class ShapeFile : ISampleProcessor, ISampleWriter
    {
		public struct ShapeHeader
		{
			public string Title;
			public string Subtitle;
			public int Kind;
			public int Flags;
			public int[] Counts;
			public int Width;
			public int Height;
			public string Label;
			public string Note;
			public int Level;
		}

		private ShapeHeader header;
		
		// default constructor
		public ShapeFile()
		{
      		header.Counts = new int[2];

			header.Title = "";
			header.Subtitle = "";
			header.Label = "";
			header.Note = "";
		}
		

		/// <summary>
		/// The property is read-only, but it returns the live Counts array, so callers can change
		/// its elements.
		/// </summary>
		public int[] Values
		{
			get { return header.Counts; }
		}
		

		// representation invariant property
		public bool IsReady
		{
			// True when the lowest Flags bit is set.
			get { return (header.Flags & (1)) != 0; }
		}
		

		public int Process(IIntegerReader h)
		{
			header.Title = h.ReadString();

			header.Subtitle = h.ReadString();

			header.Kind = h.ReadInt32();

			header.Flags = h.ReadInt32();

			// Process always reads exactly two counts, while Write writes Counts.Length of them,
			// so the array must keep length two for written data to read back.
			header.Counts = new int[2];
			for (int i = 0; i < 2; i++)
				header.Counts[i] = h.ReadInt32();

			header.Width = h.ReadInt32();

			header.Height = h.ReadInt32();

			header.Label = h.ReadString();

			header.Note = h.ReadString();

			header.Level = h.ReadInt32();

			return 0;
		}

		public void Write(IIntegerWriter hc)
		{
			hc.WriteString(header.Title);

			hc.WriteString(header.Subtitle);

			hc.WriteInt32(header.Kind);

			hc.WriteInt32(header.Flags);

			for (int i = 0; i < header.Counts.Length; i++)
				hc.WriteInt32(header.Counts[i]);

			hc.WriteInt32(header.Width);

			hc.WriteInt32(header.Height);

			hc.WriteString(header.Label);

			hc.WriteString(header.Note);

			hc.WriteInt32(header.Level);
		}
		
    }
    #endregion
    
    #region Type FMO_FFC
    /// <summary>
    /// Wraps FrameListFile, and both calls pass the constant 1 as the second argument.
    /// </summary>
    public class ModelConverter
    {
		public const string DefaultScheme = "ftp";
    	
		public static bool TryLoad(string str1, out List<FrameRecord> lis1, out string[] str2, out string str3)
    	{
    		// Returns whatever TryLoadList reports, and the out values come straight from it.
    		return FrameListFile.TryLoadList(str1, 1, out lis1, out str2, out str3);
    	}
    	
    	public static void Save(string str1, List<FrameRecord> lis1, string[] str2)
    	{
			// dummy structure
			FrameRecord sdr1 = new FrameRecord();

			// Builds a fixed FrameRecord with Name and Type both set to WALL and hands it to
			// SaveList together with "tp".
			sdr1.Name = "WALL";
			sdr1.Type = "WALL";
			FrameListFile.SaveList(str1, 1, lis1, str2, "tp", sdr1);
    	}
    	
    	// test method during initial implementation
		public static void ConvertFile()
		{
			// read projectfile
			string path = "u:/EASE40Data/BasilicaMod/basilica_ir2_50.fmo";

			// Returns quietly when loading fails; otherwise it saves the loaded list to the same
			// path with an underscore appended.
			if (!TryLoad(path, 
				out List<FrameRecord> loi, 
				out string[] bly,
				out string dir))
					return;

			Save(path + "_", loi, bly);
		}
    }
    #endregion
}
