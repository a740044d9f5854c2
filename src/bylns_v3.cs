using System;
using System.Collections.Generic;

namespace BrivaTia
{
    #region Type Schaetzung_Lautsprecherposition
    /// <summary>
    /// List of LookupTable entries searched by identifier, category and description.
    /// </summary>
    public class NamedItemList : ItemCollection<LookupTable>
    {
    	public NamedItemList()  {;}
    	

		public NamedItemList Clone()
		{
			// create a deep copy
			NamedItemList poi = new NamedItemList();
			// copy into it
			CopyTo(poi);
			// return new deep copy
			return poi;
		}
		

		/// <summary>
		/// Returns the first entry whose identifier and category match exactly and whose
		/// description equals str3 or is empty, so an entry with an empty description matches any
		/// str3. Returns -1 when nothing matches, including on an empty list.
		/// </summary>
		public int FindIndex(string str1, string str2, string str3)
		{
			int i = 0;
			while (i < Count)
			{
				if (((this[i].Description == str3) || (this[i].Description == ""))
					 && (this[i].Identifier == str1)
					 && (this[i].Category == str2))
				{
					// logical search result
					return i;
				}

				// step to next position
				i += 1;
			}
			// return invalid index
			return -1;
		}

		
    }
    #endregion

    #region Type gemessene_Lautsprecherposition
    /// <summary>
    /// One measured loudspeaker position: a name and a position vector, stored as a versioned
    /// block.
    /// </summary>
    public class Bone : ISampleWriter, IBoxed, ISampleProcessor, IEditable
    {
    	private PositionVector position = new PositionVector();
    	private string name = "";

    	public Bone()  {;}
    	
    	// explicit constructor
    	public Bone(string msg2, double val1, double val2, double val3)
    	{
    		position = new PositionVector();
    		name = "";

    		name = msg2;
    		position.Set(val1, val2, val3);
    	}
    	

		public Bone Clone()
		{
			// create a deep copy
			Bone poi = new Bone();
			// The position is copied through Clone(), so the clone keeps its own vector rather than
			// sharing this one.
			poi.Transform = position.Clone();
			poi.Name = name;
			return poi;
		}
		
	
		public PositionVector Transform
		{
			get { return position; }
			set { position = value;}
		}

		public string Name
		{
			get { return name; }
			set { name = value;}
		}
		

		/// <summary>
		/// Block layout: start offset (Int64), length (Int32), major and minor version (Int16
		/// each), then the payload. Every exit after the length is read seeks to start + length, so
		/// the stream stays aligned on the next block even when the payload is skipped or only
		/// partly read. Returns 0 on success and -1 otherwise.
		/// </summary>
		public int Process(IIntegerReader hnp)
		{
			// stream versioning
			long k = hnp.ReadInt64();
			int len = hnp.ReadInt32();

			// A non-positive length gives no end to seek to, so the method returns at once and
			// leaves the stream where it is.
			if (len <= 0)
				return -1;

			short mxv = hnp.ReadInt16();
			short miv = hnp.ReadInt16();

			// Only major version 0 is read; any other major version skips the whole block.
			if ((mxv < 0) || (mxv > 0))
			{
				// major version mismatch
				hnp.SeekInt64(k + len);
				return -1;
			}

			if (miv >= 0)
			{
			    name = hnp.ReadString();

			    // Minor version 0 holds two Int32 values after the name that are read and
			    // discarded; minor version 1, which Write produces, does not hold them.
			    if (miv == (short)0)
			    {
			      hnp.ReadInt32();
			      hnp.ReadInt32();
			    }

			    if(position.Process(hnp) != 0)
			    {
			    // inconsistent read
			         hnp.SeekInt64(k + len);
			         return -1;
			    }
		    }

			// stream versioning
			hnp.SeekInt64(k + len);
			return 0;
		}
		

		/// <summary>
		/// Writes major 0, minor 1, the name and the position inside a ByteWriterScope, whose a()
		/// and b() bracket the block that Process reads back as offset, length and payload.
		/// </summary>
		public void Write(IIntegerWriter hsd)
		{
			ByteWriterScope h1 = new ByteWriterScope(hsd);
			h1.Begin();
			{
				// save version block data
				{
					short mxv = (short)0;
					hsd.WriteInt16(mxv);
					short miv = (short)1; 
					hsd.WriteInt16(miv);
				}
		        hsd.WriteString(name);

		        position.Write(hsd);
			}
			h1.End();
		}
		
	
			object IBoxed.GetValue()
			{
				return Clone();
			}
			

    }
	#endregion

	#region Type LS_Array
	/// <summary>
	/// Loudspeaker array: joints, segments between joints, faces over joints, and a symmetry
	/// setting kept in Materials (Enabled plus a double Value).
	/// </summary>
	public class Skeleton : ISampleWriter, IBoxed, IFactory, ISampleProcessor, IEditable
	{
		private SymmetryCollection2 joints = new SymmetryCollection2();
		private BranchList segments = new BranchList();
		private SymmetryCollection faces = new SymmetryCollection();
		private ArrayConstraint materials = new ArrayConstraint();
		private string label = "";

		public Skeleton()
		{
		}
		
		// copy to method
		public void CopyTo(Skeleton hse)
		{
			hse.Joints = joints.Clone();
			hse.Segments = segments.Clone();
			hse.Faces = faces.Clone();
			hse.Materials = materials.Copy();
			hse.Label = label;
		}
		
		public Skeleton Clone()
		{
			Skeleton hse = new Skeleton();
			CopyTo(hse);
			return hse;
		}
		
		// public property wrapper
		public SymmetryCollection2 Joints
		{
			get { return joints; }
			set { joints = value;}
		}

		// public property wrapper
		public BranchList Segments
		{
			get { return segments; }
			set { segments = value;}
		}

		// public property wrapper
		public SymmetryCollection Faces
		{
			get { return faces; }
			set { faces = value;}
		}

		// public property wrapper
		public ArrayConstraint Materials
		{
			get { return materials; }
			set { materials = value;}
		}

		// public property wrapper
		public string Label
		{
			get { return label; }
			set { label = value;}
		}
		

		// sweep symmetry
		public void Reindex()
		{
			if(materials.Enabled == false)
				return;

			int i;
			int av1 = joints.Count;

			// The map is sized count + 1 because ids count from 1; map[0] is never set by the
			// loop.
			int[] map = new int[av1 + 1];

			// construct link map
			for(i = 1; i <= av1; i++)
			{
				map[i] = 0;

				if(joints[i - 1].IsMirrored == true)
				{
					joints.FindIndex(joints.GetMirrored(-i, materials));
					map[i] = joints.Count;
				}
			}

			// move and assign beam centres
			for(i = 0, av1 = segments.Count; i < av1; i++)
			{
				if(segments[i].NeedsMirror == true)
				{
					segments.Add(segments.GetSymmetric(-(i + 1), materials, joints));
				}
			}

			// assign tie points ids
			for(i = 0; i < segments.Count; i++)
			{
				// update point id
				int f1 = segments[i].GetJointId(0);

				if(f1 < 0)
				{
					segments[i].SetJointId(0, map[-f1]);
				}

				int f2 = segments[i].GetJointId(1);

				if(f2 < 0)
				{
					segments[i].SetJointId(1, map[-f2]);
				}
			}
			
			// move and assign face points
			for(i = 0, av1 = faces.Count; i < av1; i++)
			{
				if(faces[i].NeedsMirror == true)
				{
					faces.Add(faces.GetSymmetric(-(i + 1), materials, joints));
				}
			}

			// assign beam ids
			for(int k = 0; k < faces.Count; k++)
			{
				for(int j = 0; j < faces[k].CornerIds.Length; j++)
				{
					int v = faces[k].CornerIds[j];
					if(v < 0)
					{
						faces[k].CornerIds[j] = map[-v];
					}
				}
			}
			
			// reset symmetry
			materials.Enabled = false;
			
			RebuildLinks();
		}
		

		// sweep ties update
		public Skeleton Duplicate()
		{
			Skeleton hse;
	
			hse = Clone();

	    	hse.Reindex();

			return hse;
		}
		

		/// <summary>
		/// The order matters: joints are transformed first, because the segment and face updates
		/// read the joint positions.
		/// </summary>
		public void RebuildLinks()
		{
			{
				// update internal beam datum first
				joints.TransformAll(materials);
			}
			
			// move and assign beam centres
			segments.ApplyAll(materials, joints); // requires up to date
	
			// move and assign face points
			faces.ApplyAll(materials, joints); // requires up to date
		}
		
		/// <summary>
		/// Passes every joint position to the rotation built from hsf.
		/// </summary>
		public void Render(AngleVector hsf, bool bol1)
		{
			// wrap with symmetry extractor
			Rotation3D h1 = new Rotation3D(hsf.Components());

	    	int av1 = this.Joints.Count;
	    	int i;

	    	for(i = 0; i < av1; i++)
	    	{
	      		h1.Transform(this.Joints[i].Position.Components(), bol1);
	    	}
		}
		
		// transform data
		public void Translate(PositionVector x2)
		{
			int i;
			int av1 = this.Joints.Count;
			
			for(i = 0; i < av1; i++)
			{
				this.Joints[i].Position += x2;
			}
		}
		
		/// <summary>
		/// Draws the array in plan view from components 0 and 2. Segment ends go through
		/// GetMirrored, so negative ids also resolve while symmetry is on.
		/// </summary>
		public void ApplyDeformation(Surface v1, IGraphics g1)
		{
	    	for(int i = 0; i < this.Joints.Count; i++)
	    	{
	      		g1.DrawPoint(v1, this.Joints[i].Position[0], this.Joints[i].Position[2]);
	    	}
	
	    	// loudspeaker lines
	    	for(int j = 0; j < this.Segments.Count; j++)
	    	{
	      		PositionVector[] v2 = new PositionVector[2];
	
	      		v2[0] = this.Joints.GetMirrored(this.Segments[j].GetJointId(0), materials).Position;
	      		v2[1] = this.Joints.GetMirrored(this.Segments[j].GetJointId(1), materials).Position;
	
	      		g1.DrawRect(v1, v2[0][0], v2[0][2], v2[1][0], v2[1][2]);
	    	}
		}
	
			/// <summary>
			/// Same block framing as Bone.Process. The payload holds the symmetry flag as Int32
			/// (non-zero means on), the symmetry value, then joints and segments; faces are read
			/// only from minor version 1 on.
			/// </summary>
			public int Process(IIntegerReader hnq)
			{
				// stream versioning
				long k = hnq.ReadInt64();
				int len = hnq.ReadInt32();

				if (len <= 0)
					return -1;

				short mxv = hnq.ReadInt16();
				short miv = hnq.ReadInt16();

				if ((mxv < 0) || (mxv > 0))
				{
					// major version mismatch
					hnq.SeekInt64(k + len);
					return -1;
				}

				if (miv >= 0)
				{
				    materials.Enabled = !(hnq.ReadInt32() == 0);
				    materials.Value = hnq.ReadDouble();

				    if(joints.Process(hnq) != 0)
				    {
				    // inconsistent read
				         hnq.SeekInt64(k + len);
				         return -1;
				    }

				    if(segments.Process(hnq) != 0)
				    {
				    // inconsistent read
				         hnq.SeekInt64(k + len);
				         return -1;
				    }

				    if ((miv >= 1) && faces.Process(hnq) != 0)
				    {
				    // inconsistent read
				         hnq.SeekInt64(k + len);
				         return -1;
				    }
				}

				// stream versioning
				hnq.SeekInt64(k + len);
				return 0;
			}
			

			/// <summary>
			/// Writes minor version 1, so faces are always included.
			/// </summary>
			public void Write(IIntegerWriter hse)
			{
				ByteWriterScope h1 = new ByteWriterScope(hse);
				h1.Begin();
				{
					// save version block data
					{
						short mxv = (short)0;
						hse.WriteInt16(mxv);
						short miv = (short)1; 
						hse.WriteInt16(miv);
					}
			        hse.WriteInt32(materials.Enabled ? 1 : 0);
			        hse.WriteDouble(materials.Value);
			        
			        joints.Write(hse);
			        segments.Write(hse);
			        faces.Write(hse);
				}
				h1.End();
			}
			

			object IBoxed.GetValue()
			{
				return Clone();
			}
			
			/// <summary>
			/// The first joint goes through Start() and the rest through Include(); an empty array gives an
			/// empty buffer.
			/// </summary>
			public VertexBuffer Create()
			{
				VertexBuffer p1 = new VertexBuffer();
		
				for(int i = 0; i < joints.Count; i++)
				{
					if(i == 0)
						p1.Start(joints[i].Position);
					else
						p1.Include(joints[i].Position);
				}
		
				return p1;
			}
	}
	#endregion

	#region Type LS_Array_Bem
	/// <summary>
	/// Hides the base Joints, Segments, Faces, Materials and Label with helper lists of other
	/// types. Code using the base type still reaches the array geometry.
	/// </summary>
	public class DetailedSkeleton : Skeleton, IBoxed, ISampleWriter, ISampleProcessor, IEditable
	{
		private ItemList2 nodes;
		private PositionedLabelList labels;
		private RegionList regions;
		private PlaneList planes;
		private BoundList bounds;
		
		public DetailedSkeleton() : base() 
		{
			// public default constructor
			nodes = new ItemList2();
			labels = new PositionedLabelList();
			regions = new RegionList();
			planes = new PlaneList();
			bounds = new BoundList();
		}
		
		// copy from extern DataSet type
		public DetailedSkeleton(SourceData k) : this()
		{
			// copy points
			base.Materials.Enabled = k.Symmetry.Enabled;
			base.Materials.Value = k.Symmetry.Value;

      		base.Joints.Clear();

			for(int i = 0; i < k.Joints.Count; i++)
			{
				base.Joints.FindIndex(new Node("", k.Joints[i][0], k.Joints[i][1], k.Joints[i][2]));
			}

			// copy beam data
			base.Segments.Clear();
			
			for(int i = 0; i < k.Segments.Count; i++)
			    base.Segments.Add(new VertexEntry("", k.Segments[i].Ids[0], k.Segments[i].Ids[1]));
			    
			// copy lspk data
			base.Faces.Clear();

			for(int i = 0; i < k.Faces.Count; i++)
			{
				int[] ids = new int[k.Faces[i].Ids.Length - 1];
				for(int j = 1; j < k.Faces[i].Ids.Length; j++)
				{
					ids[j - 1] = k.Faces[i].Ids[j];
				}

				base.Faces.Add(new FaceEntry("", ids));
				base.Faces[i].Number = k.Faces[i].Number;
			}

			// copy hor_ba helper data
			this.nodes.Clear();
			
			for(int i = 0; i < k.e.Count; i++)
			{
				this.nodes.AddItem(new PositionedLabel(k.e[i].Text, k.e[i][0], k.e[i][1], k.e[i][2]));
			}
			
			// copy hor_ted helper data
			this.labels.Clear();
			
			for(int i = 0; i < k.g.Count; i++)
			{
				this.labels.IndexOfItem(new PositionedLabel(k.g[i].Text, k.g[i][0], k.g[i][1], k.g[i][2]));
			}
			
			// copy hor_mba helper data
			this.regions.Clear();
			
			for(int i = 0; i < k.f.Count; i++)
			{
				this.regions.AddItem(new NamedValue2(k.f[i].Text));
			}
			
			// copy ver_su helper data
			this.planes.Clear();
			
			for(int i = 0; i < k.h.Count; i++)
			{
				this.planes.AddItem(new PositionedLabel(k.h[i].Text, k.h[i][0], k.h[i][1], k.h[i][2]));
			}
			
			// copy ver_cm helper data
			this.bounds.Clear();
			
			for(int i = 0; i < k.i.Count; i++)
			{
				this.bounds.AddItem(new PositionedLabel(k.i[i].Text, k.i[i][0], k.i[i][1], k.i[i][2]));
			}
			
			// post copy processing
			RebuildLinks();
		}
		
		/// <summary>
		/// Copies only the base data; the helper lists of hse stay as its constructor made them.
		/// </summary>
		public void CopyTo(DetailedSkeleton hse)
		{
			base.CopyTo(hse);
		}
		
		public DetailedSkeleton Clone()
		{
			DetailedSkeleton hse = new DetailedSkeleton();
			CopyTo(hse);
			return hse;
		}
		
		// public property wrapper
		public ItemList2 Joints
		{
			get { return this.nodes; }
			set { this.nodes = value; }
		}

		// public property wrapper
		public PositionedLabelList Segments
		{
			get { return this.labels; }
			set { this.labels = value; }
		}

		// public property wrapper
		public RegionList Faces
		{
			get { return this.regions; }
			set { this.regions = value; }
		}

		// public property wrapper
		public PlaneList Materials
		{
			get { return this.planes; }
			set { this.planes = value; }
		}

		// public property wrapper
		public BoundList Label
		{
			get { return this.bounds; }
			set { this.bounds = value; }
		}

		public void Reindex()
		{
			base.Reindex();
		}
		

		/// <summary>
		/// Wraps the base block in an outer block of its own. The result of base.Process is not
		/// checked, so this returns 0 even when the inner read fails.
		/// </summary>
		public int Process(IIntegerReader hnr)
		{
			// stream versioning
			long k = hnr.ReadInt64();
			int len = hnr.ReadInt32();

			if (len <= 0)
				return -1;

			short mxv = hnr.ReadInt16();
			short miv = hnr.ReadInt16();

			if ((mxv < 0) || (mxv > 0))
			{
				// major version mismatch
				hnr.SeekInt64(k + len);
				return -1;
			}

			if (miv >= 0)
			{
		
				base.Process(hnr);
		    }

			// stream versioning
			hnr.SeekInt64(k + len);
			return 0;
		}
		

		/// <summary>
		/// The outer block uses minor version 0, and the base block inside it has its own version.
		/// </summary>
		public void Write(IIntegerWriter hse)
		{
			ByteWriterScope h1 = new ByteWriterScope(hse);
			h1.Begin();
			{
				// save version block data
				{
					short mxv = (short)0;
					hse.WriteInt16(mxv);
					short miv = (short)0; 
					hse.WriteInt16(miv);
				}
				base.Write(hse);
			}
			h1.End();
		}
		
		object IBoxed.GetValue()
		{
			return Clone();
		}
		
		/// <summary>
		/// The legacy array data set the copy constructor reads: symmetry (flag and value),
		/// joints, beams over joints (segments), loudspeaker faces (the first id is no corner, Number is
		/// the face number), and the named helper points and regions (e, f, g, h, i). Inside
		/// DetailedSkeleton this name stands for the data set, not for the response type.
		/// </summary>
		public class SourceData
		{
			public SymmetryData Symmetry = new SymmetryData();
			public List<double[]> Joints = new List<double[]>();
			public List<IdList> Segments = new List<IdList>();
			public List<IdList> Faces = new List<IdList>();
			public List<NamedPoint> e = new List<NamedPoint>();
			public List<NamedText> f = new List<NamedText>();
			public List<NamedPoint> g = new List<NamedPoint>();
			public List<NamedPoint> h = new List<NamedPoint>();
			public List<NamedPoint> i = new List<NamedPoint>();

			public class SymmetryData
			{
				public bool Enabled;
				public double Value;
			}

			public class IdList
			{
				public int[] Ids = new int[0];
				public int Number;
			}

			public class NamedPoint
			{
				private double[] coordinates = new double[3];
				public string Text = "";

				public double this[int iCoord]
				{
					get { return coordinates[iCoord]; }
					set { coordinates[iCoord] = value; }
				}
			}

			public class NamedText
			{
				public string Text = "";
			}
		}
		
	}
	#endregion

	#region Type LSs_Update
	public class PlaneList : ItemCollection<PositionedLabel>
	{
   		public PlaneList()  {;} 
   		
  		public PlaneList Clone()
  		{
    		PlaneList poi = new PlaneList();
    		this.CopyTo(poi);
    		return poi;
  		}
		
		public int AddItem(PositionedLabel p1)
		{
			return Add(p1);
		}
	}
	#endregion

	#region Type LSs_Update_MultiDXF
	public class BoundList : ItemCollection<PositionedLabel>
	{
   		public BoundList()  {;} 
   		
  		public BoundList Clone()
  		{
    		BoundList poi = new BoundList();
    		this.CopyTo(poi);
    		return poi;
  		}
		
		public int AddItem(PositionedLabel p1)
		{
			return Add(p1);
		}
	}
	#endregion
}
