/*
 * Holds a 3D segment as two endpoints and derives its direction, length and points along it by a
 * linear factor. Setting Start or End raises Changed through ChangeNotifier only when some
 * coordinate really differs, while loading writes the fields directly and raises nothing. The
 * endpoints are saved and loaded under the instance name plus "StartPoint" and "EndPoint", and
 * Register gives the serializer the default constructor.
 */
using System;
using System.Collections.Generic;

using System.Linq;

namespace BrivaTia
{
	/// <summary>
	/// Line segment
	/// </summary>
	public class LineSegment : INamed, IFilterSink, IFilterSource, IDeserializable
    {
		Point3D start;
		Point3D end;
		
		event Action changed;
		
		public LineSegment()
		{
			start = new Point3D(0.0, 0.0, 0.0);
			end = new Point3D(0.0, 0.0, 0.0);
		}
		
		/// <summary>
		/// Uses only the first two points and ignores the rest; fewer than two makes First throw
		/// InvalidOperationException, and the sequence is enumerated twice.
		/// </summary>
		public LineSegment(IEnumerable<Point3D> points)
			: this(points.First(), points.Skip(1).First())
		{
		}
		
		public LineSegment(Point3D start, Point3D end)
		{
			this.start = start;
			this.end = end;
		}
		
		/// <summary>
		/// Copies only the endpoints; handlers subscribed to the other segment are not carried
		/// over.
		/// </summary>
		public LineSegment(LineSegment other)
		{
			start = other.start;
			end = other.end;
		}
		
		public Point3D Start
		{
			get{return start;}
			set
			{
				// Exact per-coordinate comparison: assigning the same point raises no Changed.
				if(start.X == value.X && start.Y == value.Y && start.Z == value.Z)
					return;
				
				start = value;
				ChangeNotifier.UseAction(changed);
			}
		}
		
		public Point3D End
		{
			get{return end;}
			set
			{
				if(end.X == value.X && end.Y == value.Y && end.Z == value.Z)
					return;
				end = value;
				ChangeNotifier.UseAction(changed);
			}
		}
		
		public Point3D Direction
		{
			get{return end - start;}
		}
		
		public double Length
		{
			get{return (start - end).LengthXYZ;}
		}
		
		public event Action Changed
		{
			add
			{
				changed += value;
			}
			remove
			{
				changed -= value;
			}
		}
		
		public CloneContext Metadata
		{
			get{return configValues;}
		}	
		
		public string Title
		{
			get{return "S4.Geometry.LineSegment";}
		}

		public Version Owner
		{
			get{return LineSegmentMetadata.Version;}
		}

		public void Apply(IArchive node, ConfigKey instanceName, ILoadContext context)
		{
			// Reads straight into the fields through out, so loading bypasses the setters and
			// raises no Changed.
			Serializer.ReadPoint(node, instanceName + "StartPoint", out start);
			Serializer.ReadPoint(node, instanceName + "EndPoint", out end);	
		}

		public void Attach(IArchive node, ConfigKey instanceName, ISaveContext context)
		{
			Serializer.WritePoint(node, instanceName + "StartPoint", start);
			Serializer.WritePoint(node, instanceName + "EndPoint", end);
		}
		
		static IDeserializable CreateSelf()
		{
			return new LineSegment();
		}
		
		internal static void Register()
		{
			SerializationHelper.RegisterCreator("S4.Geometry.LineSegment", LineSegmentMetadata.Version, CreateSelf);
		}
		
		/// <summary>
		/// Linear in factor: 0 gives start, 1 gives end, 0.5 the midpoint; values outside [0, 1]
		/// extend past the endpoints.
		/// </summary>
		public Point3D PointAt(double factor)
		{
			return start + factor*(end-start);
		}
		
		readonly CloneContext configValues = new CloneContext();

		private static class LineSegmentMetadata
		{
			public const string TypeName = "S4.Geometry.LineSegment";
			public const string StartPointName = "StartPoint";
			public const string EndPointName = "EndPoint";

			public static Version Version
			{
				get { return version; }
			}

			private static readonly Version version = new Version(1, 0);
		}
	}
}
