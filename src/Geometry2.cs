using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Numerics;

namespace BrivaTia
{
	/// <summary>
	/// Represents a polygon (a sequence of 2D points)
	/// </summary>
	public class Polygon : INamed, IFilterSink, IFilterSource, IDeserializable
	{
		private readonly List<Point2D> points;

		private static class PolygonNames
		{
			public const string TypeKey = "S4.Geometry.Polygon";
			public const string PointsKey = "Points";

			public static Version Version
			{
				get
				{
					return version;
				}
			}

			private static readonly Version version = new Version(1, 0);
		}

		private Polygon()
		{
			points = new List<Point2D>();
		}

		public Polygon(IList<Point2D> source)
		{
			points = new List<Point2D>();
			for (int index = 0; index < source.Count; index += 1)
			{
				points.Add(source[index]);
			}
		}

		public Polygon(Polygon other)
		{
			metadata = new CloneContext();
			points = new List<Point2D>();
			for (int index = 0; index < other.Count; index += 1)
			{
				points.Add(other[index]);
			}
		}

		/// <summary>
		/// Retrieves the i-th point of the polygon
		/// </summary>
		/// <param name="i">The index of the point to be retrieved</param>
		/// <returns>The i-th point of the polygon</returns>
		public Point2D this[int i]
		{
			get
			{
				if (i < 0 || i >= points.Count)
				{
					throw new ArgumentOutOfRangeException();
				}
				return points[i];
			}
		}

		/// <summary>
		/// retrieves the number of points of the polygon
		/// </summary>
		public int Count
		{
			get
			{
				return points.Count;
			}
		}

		private readonly CloneContext metadata = new CloneContext();

		/// <summary>
		/// Retrieves the metadata object
		/// </summary>
		public CloneContext Metadata
		{
			get
			{
				return metadata;
			}
		}

		/// <summary>
		/// Implements <see cref="INamed"/>
		/// </summary>
		public string Title
		{
			get { return "S4.Geometry.Polygon"; }
		}

		/// <summary>
		/// Implements <see cref="INamed"/>
		/// </summary>
		public Version Owner
		{
			get { return PolygonNames.Version; }
		}

		/// <summary>
		/// Implements <see cref="IFilterSink"/>
		/// </summary>
		public void Apply(IArchive archive, ConfigKey key, ILoadContext context)
		{
			// Reads into the existing list; whether items that are already there are kept depends
			// on Serializer.ReadList.
			Serializer.ReadList(archive, key + "Points", points);
		}

		/// <summary>
		/// Implements <see cref="IFilterSource"/>
		/// </summary>
		public void Attach(IArchive archive, ConfigKey key, ISaveContext context)
		{
			Serializer.WriteList(archive, key + "Points", points);
		}

		private static IDeserializable Create()
		{
			return new Polygon();
		}

		internal static void RegisterType()
		{
			// The registered key and version must match Title and Owner so that saved polygons can
			// be recreated through Create.
			SerializationHelper.RegisterCreator("S4.Geometry.Polygon", PolygonNames.Version, Create);
		}
	}

	/// <summary>
	/// Represents a position with orientation in 2d
	/// </summary>
	public class PositionOrientation2D : INamed, IFilterSink, IFilterSource, IDeserializable, IPresetWriter
	{
		/// <summary>
		/// The signature of the PositionOrientation2D object
		/// </summary>
		private static class PositionOrientationNames
		{
			public const string TypeKey = "S4.Geometry.PositionOrientation2D";
			public const string TranslationKey = "Translation2D";
			public const string RotationKey = "Rotation2D";

			public static Version Version
			{
				get
				{
					return version;
				}
			}

			private static readonly Version version = new Version(1, 0);
		}

		/// <summary>
		/// Constrcutor
		/// </summary>
		public PositionOrientation2D()
		{
			metadata = new CloneContext();
			translation = new Translation2D();
			rotation = new Rotation2D();
			// Forwards changes of either part to this object's Changed event; every constructor
			// must call this after both parts are assigned.
			SubscribeToParts();
		}

		/// <summary>
		/// Construtor
		/// </summary>
		/// <param name="initialRotation">The two dimensinal rotation.</param>
		/// <param name="initialTranslation">The two dimensional translation.</param>
		public PositionOrientation2D(Rotation2D initialRotation, Translation2D initialTranslation)
		{
			metadata = new CloneContext();
			translation = new Translation2D(initialTranslation);
			rotation = new Rotation2D(initialRotation);
			SubscribeToParts();
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="other">The object to be copied</param>
		public PositionOrientation2D(PositionOrientation2D other)
		{
			metadata = new CloneContext();
			translation = new Translation2D(other.translation);
			rotation = new Rotation2D(other.rotation);
			SubscribeToParts();
		}

		private Rotation2D rotation;

		/// <summary>
		/// The rotation
		/// </summary>
		public Rotation2D Rotation
		{
			get
			{
				return rotation;
			}
		}

		private Translation2D translation;

		/// <summary>
		/// The translation
		/// </summary>
		public Translation2D Translation
		{
			get
			{
				return translation;
			}
		}

		/// <summary>
		/// Raised when the translation or the rotation changes
		/// </summary>
		public event Action Changed;

		/// <summary>
		/// Returns an independent copy of the Object
		/// </summary>
		/// <returns>A copied version of the Object</returns>
		public PositionOrientation2D Clone()
		{
			return new PositionOrientation2D(this);
		}

		/// <summary>
		/// Combines two Position Orientation2Ds
		/// </summary>
		/// <param name="first">The first position orientation</param>
		/// <param name="second">The second position orientation</param>
		/// <returns>The combined position orientation</returns>
		public static PositionOrientation2D Combine(PositionOrientation2D first, PositionOrientation2D second)
		{
			// The second translation is first rotated by the first rotation and then offset by the
			// first translation, so the result maps a point as if second were applied inside the
			// frame of first. The argument order matters: swapping them generally changes the
			// translation part.
			return new PositionOrientation2D(Rotation2D.Combine(first.Rotation, second.Rotation), new Translation2D(first.Translation.Offset + first.Rotation.Update(second.Translation.Offset)));
		}

		/// <summary>
		/// Applies a translation to the position
		/// </summary>
		/// <param name="offset">The translation to be applied</param>
		public void Translate(Translation2D offset)
		{
			// Accumulate mutates the shared translation; the Changed event of this object is
			// raised through the subscription made in the constructor, not here.
			translation.Accumulate(offset);
		}

		/// <summary>
		/// Applies a rotation to the position
		/// </summary>
		/// <param name="delta">The rotation to be applied</param>
		public void Rotate(Rotation2D delta)
		{
			rotation.Compose(delta);
		}

		/// <summary>
		/// Implements <see cref="IPresetWriter"/>
		/// </summary>
		public Point2D WritePreset(Point2D point)
		{
			// WritePreset undoes WriteDefaults: WriteDefaults rotates and then translates, so the
			// reverse must remove the translation first and the rotation second; reversing this
			// order gives the wrong point whenever both parts are non-trivial.
			point = translation.Replace(point);
			return rotation.Replace(point);
		}

		/// <summary>
		/// Implements <see cref="IPresetWriter"/>
		/// </summary>
		public Point2D WriteDefaults(Point2D point)
		{
			point = rotation.Update(point);
			return translation.Update(point);
		}

		private readonly CloneContext metadata;

		/// <summary>
		/// Retrieves the metadata object
		/// </summary>
		public CloneContext Metadata
		{
			get
			{
				return metadata;
			}
		}

		/// <summary>
		/// Implements <see cref="INamed"/>
		/// </summary>
		public string Title
		{
			get { return "S4.Geometry.PositionOrientation2D"; }
		}

		/// <summary>
		/// Implements <see cref="INamed"/>
		/// </summary>
		public Version Owner
		{
			get { return PositionOrientationNames.Version; }
		}

		/// <summary>
		/// Implements <see cref="IFilterSink"/>
		/// </summary>
		public void Apply(IArchive archive, ConfigKey key, ILoadContext context)
		{
			// Apply replaces both parts with newly loaded objects and moves the subscription from
			// the old parts to the new ones, so changes keep raising Changed on this object.
			translation.Changed -= OnPartChanged;
			rotation.Changed -= OnPartChanged;
			translation = (Translation2D)SerializationHelper.Load(archive, key + "Translation2D", context);
			rotation = (Rotation2D)SerializationHelper.Load(archive, key + "Rotation2D", context);
			SubscribeToParts();
		}

		/// <summary>
		/// Implements <see cref="IFilterSource"/>
		/// </summary>
		public void Attach(IArchive archive, ConfigKey key, ISaveContext context)
		{
			SerializationHelper.Save(translation, archive, key + "Translation2D", context);
			SerializationHelper.Save(rotation, archive, key + "Rotation2D", context);
		}

		private static IDeserializable Create()
		{
			return new PositionOrientation2D();
		}

		internal static void RegisterType()
		{
			SerializationHelper.RegisterCreator("S4.Geometry.PositionOrientation2D", PositionOrientationNames.Version, Create);
		}

		private void SubscribeToParts()
		{
			translation.Changed += OnPartChanged;
			rotation.Changed += OnPartChanged;
		}

		private void OnPartChanged()
		{
			RaiseChanged();
		}

		private void RaiseChanged()
		{
			// The delegate is copied to a local so that a handler unsubscribing between the null
			// check and the call cannot cause a null invocation.
			Action handler = Changed;
			if (handler != null)
			{
				handler();
			}
		}
	}

	/// <summary>
	/// Describes an orientation in 2 Dimensions
	/// </summary>
	public class Orientation2D : INamed, IFilterSink, IFilterSource, IDeserializable, IPresetWriter
	{
		/// <summary>
		/// The signature of <see cref="Orientation2D"/> objects
		/// </summary>
		private static class OrientationNames
		{
			public const string TypeKey = "S4.Geometry.Orientation2D";
			public const string RotationKey = "Rotation";

			public static Version Version
			{
				get
				{
					return version;
				}
			}

			private static readonly Version version = new Version(1, 0);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public Orientation2D()
		{
			rotation = new Rotation2D();
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public Orientation2D(Rotation2D initialRotation)
		{
			rotation = new Rotation2D(initialRotation);
		}

		private readonly Rotation2D rotation;

		/// <summary>
		/// Retrieves the rotation
		/// </summary>
		public Rotation2D Rotation
		{
			get
			{
				return rotation;
			}
		}

		/// <summary>
		/// Raised when the orientation changes
		/// </summary>
		public event Action Changed;

		/// <summary>
		/// Applies a rotation to this <see cref="Orientation2D"/>
		/// </summary>
		public void SetRotation(Rotation2D delta)
		{
			// Composes delta onto the current rotation instead of replacing it, despite the method
			// name.
			rotation.Compose(delta);
			RaiseChanged();
		}

		/// <summary>
		/// Implements <see cref="IPresetWriter"/>
		/// </summary>
		public Point2D WritePreset(Point2D point)
		{
			return rotation.Replace(point);
		}

		/// <summary>
		/// Implements <see cref="IPresetWriter"/>
		/// </summary>
		public Point2D WriteDefaults(Point2D point)
		{
			return rotation.Update(point);
		}

		private readonly CloneContext metadata = new CloneContext();

		/// <summary>
		/// Retrives the <see cref="CloneContext"/>
		/// </summary>
		public CloneContext Metadata
		{
			get
			{
				return metadata;
			}
		}

		/// <summary>
		/// Implements <see cref="INamed"/>
		/// </summary>
		public string Title
		{
			get { return "S4.Geometry.Orientation2D"; }
		}

		/// <summary>
		/// Implements <see cref="INamed"/>
		/// </summary>
		public Version Owner
		{
			get { return OrientationNames.Version; }
		}

		/// <summary>
		/// Implements <see cref="IFilterSink"/>
		/// </summary>
		public void Apply(IArchive archive, ConfigKey key, ILoadContext context)
		{
			Rotation2D loaded = (Rotation2D)SerializationHelper.Load(archive, key + "Rotation", context);
			// Because SetRotation composes, loading into an orientation that is not at zero adds
			// the stored angle to the current one; on a freshly created instance the starting
			// rotation is the identity, so the result equals the stored rotation.
			SetRotation(loaded);
		}

		/// <summary>
		/// Implements <see cref="IFilterSource"/>
		/// </summary>
		public void Attach(IArchive archive, ConfigKey key, ISaveContext context)
		{
			// Saves the rotation through SerializationHelper under the "Rotation" key, the same key
			// that Apply loads through SerializationHelper.
			SerializationHelper.Save(rotation, archive, key + "Rotation", context);
		}

		private static IDeserializable Create()
		{
			return new Orientation2D();
		}

		internal static void RegisterType()
		{
			SerializationHelper.RegisterCreator("S4.Geometry.Orientation2D", OrientationNames.Version, Create);
		}

		private void RaiseChanged()
		{
			Action handler = Changed;
			if (handler != null)
			{
				handler();
			}
		}
	}

	/// <summary>
	/// Describes a plane equiped with a cartesian coordinate system.
	/// </summary>
	public class PlaneWithCoordinateSystem : INamed, IFilterSink, IFilterSource, IDeserializable
	{
		/// <summary>
		/// The XML tag's name to be used for the exename.
		/// </summary>
		private const string TypeName = "S4.Geometry.PlaneWithCoordinateSystem";

		private Point3D offset;
		private Translation2D originShift;
		private Point3D firstAxis;
		private Point3D secondAxis;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="plane">The plane to be equipped by a coordinate system.</param>
		public PlaneWithCoordinateSystem(Plane plane)
		{
			metadata = new CloneContext();

			Point3D unitX = new Point3D(1, 0, 0);
			Point3D unitY = new Point3D(0, 1, 0);

			//take the first (cartesian) coordinate vector that is not parallel to the normal vector and makes the largest angle with the normal vector
			Point3D direction;
			// The absolute dot products are compared, so the axis with the smaller component along
			// the normal is chosen, whatever the sign of the normal.
			if (Math.Abs(plane.Normal * unitX) < Math.Abs(plane.Normal * unitY))
			{
				direction = unitX;
			}
			else
			{
				direction = unitY;
			}
			SetData(plane, new Point3D(0, 0, 0), direction);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="plane">The plane to be equipped</param>
		/// <param name="origin">The origin of the coordinate system</param>
		/// <param name="direction">Indicates the orientation of the coordinate system (orthogonal projection onto base vector is the first axis in 2d-plane coordinate space).</param>
		public PlaneWithCoordinateSystem(Plane plane, Point3D origin, Point3D direction)
		{
			metadata = new CloneContext();

			SetData(plane, origin, direction);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="plane">The plane to be equipped with a coordinate system.</param>
		/// <param name="origin">The origin of the coordinate system. The origin is relative to set base vectors! Default is (0,0)</param>
		/// <param name="direction">Indicates the orientation of the coordinate system (orthogonal projection onto base vector is the first axis in 2d-plane coordinate space).  Default is (0,1)</param>
		/// <param name="secondDirection">Indicates the orientation of the second basevector.</param>
		public PlaneWithCoordinateSystem(Plane plane, Point3D origin, Point3D direction, Point3D secondDirection)
		{
			metadata = new CloneContext();

			Point3D normal = plane.Normal;
			// The plane point closest to the world origin, Normal·Distance; it is the world image
			// of 2D coordinates before the origin shift.
			offset = plane.Normal * plane.Distance;

			// Gram–Schmidt step: removes the normal component from direction so that firstAxis
			// lies in the plane. This assumes Normal has unit length; a direction parallel to the
			// normal leaves a zero vector, and the result of normalizing it depends on Normalized.
			firstAxis = direction - normal * (normal * direction);
			firstAxis = firstAxis.Normalized();
			// Cross product with the normal yields a right-handed in-plane basis (first, second,
			// normal).
			secondAxis = normal.CrossProduct(firstAxis);
			secondAxis = secondAxis.Normalized();
			// Flips the second axis toward secondDirection, which makes the basis left-handed; the
			// Normal property then points opposite to plane.Normal.
			if (secondAxis * secondDirection < 0)
				secondAxis *= -1;

			Point2D shift = new Point2D(origin * firstAxis, origin * secondAxis);
			// The shift is stored negated so that ProjectPoint adds it and MapToWorld subtracts
			// it; e.g. an origin whose in-plane coordinates are (2, 3) maps to 2D (0, 0).
			originShift = new Translation2D(-shift);
		}

		/// <summary>
		/// Returns the current normal vector of the coordinate system
		/// </summary>
		public Point3D Normal
		{
			get
			{
				// Recomputed from the basis, so it equals the plane's normal only for a
				// right-handed basis; after the flip in the four-argument constructor it is
				// reversed.
				return firstAxis.CrossProduct(secondAxis);
			}
		}

		/// <summary>
		/// Calculates the 3d-point corresponding to the origin of the 2d-plane coordinates.
		/// </summary>
		public Point3D Origin
		{
			get
			{
				return MapToWorld(Point2D.Zero());
			}
		}

		/// <summary>
		/// Calculates the currently equipped plane.
		/// </summary>
		public Plane Axis
		{
			get
			{
				double distance = Origin.DotProduct(Normal);
				// Rebuilds a plane with a non-negative distance by flipping the normal when the
				// origin lies on its negative side; a zero distance keeps the normal flipped.
				return new Plane(Normal * (distance > 0 ? 1 : -1), Math.Abs(distance));
			}
		}

		/// <summary>
		/// Set tha data.
		/// </summary>
		/// <param name="plane">The plane to be equipped with a coordinate system.</param>
		/// <param name="origin">The origin of the coordinate system ( relative to set base vectors! ). Default is (0,0).</param>
		/// <param name="direction">Indicates the orientation of the coordinate system ( orthogonal projection onto base vector is the first axis in 2d-plane space).</param>
		private void SetData(Plane plane, Point3D origin, Point3D direction)
		{
			Point3D normal = plane.Normal;
			offset = plane.Normal * plane.Distance;
			firstAxis = direction - normal * (normal * direction);
			firstAxis = firstAxis.Normalized();
			secondAxis = normal.CrossProduct(firstAxis);
			secondAxis = secondAxis.Normalized();
			Point2D shift = new Point2D(origin * firstAxis, origin * secondAxis);
			originShift = new Translation2D(-shift);
		}

		/// <summary>
		/// Converts a point in 3D-space to a point in 2D-plane-space
		/// </summary>
		public Point2D ProjectPoint(Point3D point)
		{
			// Only the in-plane components are kept; the component along the normal is dropped, so
			// points off the plane are orthogonally projected.
			Point2D projected = new Point2D(point * firstAxis, point * secondAxis);
			originShift.AddTo(ref projected);
			return projected;
		}

		/// <summary>
		/// Converts a point in 2D-plane-space to a point in 3D-space
		/// </summary>
		public Point3D MapToWorld(Point2D point)
		{
			// Removes the origin shift before expanding in the basis, undoing the shift that
			// ProjectPoint adds.
			Point2D shifted = originShift.Replace(point);
			// Using offset rather than the projection of the given origin means only the in-plane
			// part of the origin affects the mapping.
			Point3D result = firstAxis * shifted[0] + secondAxis * shifted[1] + offset;
			return result;
		}

		private readonly CloneContext metadata;

		/// <summary>
		/// Retrieves the metadata object of this coordinate system.
		/// </summary>
		public CloneContext Metadata
		{
			get { return metadata; }
		}

		/// <summary>
		/// Implements <see cref="INamed"/>
		/// </summary>
		public string Title
		{
			get { return "S4.Geometry.PlaneWithCoordinateSystem"; }
		}

		private static readonly Version signature = new Version(1, 0);

		/// <summary>
		/// Implements <see cref="INamed"/>
		/// </summary>
		public Version Owner
		{
			get { return signature; }
		}

		/// <summary>
		/// Not supported
		/// </summary>
		public void Apply(IArchive archive, ConfigKey key, ILoadContext context)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Not supported
		/// </summary>
		public void Attach(IArchive archive, ConfigKey key, ISaveContext context)
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Describes a 2D geometrical position in 2 Dimensions
	/// </summary>
	internal class Position2D : INamed, IFilterSink, IFilterSource, IDeserializable, IPresetWriter
	{
		/// <summary>
		/// The XML tag's name to be used for the exename.
		/// </summary>
		private const string TypeName = "S4.Geometry.Position2D";

		/// <summary>
		/// Constructor
		/// </summary>
		public Position2D()
		{
			transform = new Translation2D();
			transform.Changed += OnTransformChanged;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="initialTransform">The value with which the position should be initialized</param>
		public Position2D(Translation2D initialTransform)
		{
			// Like the parameterless constructor, this one forwards changes of the transform to
			// Changed.
			transform = new Translation2D(initialTransform);
			transform.Changed += OnTransformChanged;
		}

		private readonly Translation2D transform;

		/// <summary>
		/// Retrieves the position of the object
		/// </summary>
		public Translation2D Transform
		{
			get
			{
				return transform;
			}
		}

		/// <summary>
		/// Raised when the position changes
		/// </summary>
		public event Action Changed;

		/// <summary>
		/// Adds a <see cref="Translation2D"/> object to the object.
		/// </summary>
		/// <param name="offset">The <see cref="Translation2D"/> object to be added</param>
		public void SetTransform(Translation2D offset)
		{
			transform.Accumulate(offset);
		}

		/// <summary>
		/// Implements <see cref="IPresetWriter"/>
		/// </summary>
		public Point2D WritePreset(Point2D point)
		{
			// WritePreset and WriteDefaults are inverses: one subtracts the translation and the
			// other adds it.
			transform.SubtractFrom(ref point);
			return point;
		}

		/// <summary>
		/// Implements <see cref="IPresetWriter"/>
		/// </summary>
		public Point2D WriteDefaults(Point2D point)
		{
			transform.AddTo(ref point);
			return point;
		}

		private CloneContext metadata = new CloneContext();

		/// <summary>
		/// Retrieves the <see cref="CloneContext"/>
		/// </summary>
		public CloneContext Metadata
		{
			get
			{
				return metadata;
			}
		}

		/// <summary>
		/// Implements <see cref="INamed"/>
		/// </summary>
		public string Title
		{
			get { return "S4.Geometry.Position2D"; }
		}

		private static readonly Version signature = new Version(1, 0);

		/// <summary>
		/// Implements <see cref="INamed"/>
		/// </summary>
		public Version Owner
		{
			get { return signature; }
		}

		/// <summary>
		/// Not supported
		/// </summary>
		public void Apply(IArchive archive, ConfigKey key, ILoadContext context)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Not supported
		/// </summary>
		public void Attach(IArchive archive, ConfigKey key, ISaveContext context)
		{
			throw new NotSupportedException();
		}

		private void OnTransformChanged()
		{
			RaiseChanged();
		}

		private void RaiseChanged()
		{
			Action handler = Changed;
			if (handler != null)
			{
				handler();
			}
		}
	}

	/// <summary>
	/// Represents a 2d rectangle.
	/// </summary>
	public class Rectangle : INamed, IFilterSink, IFilterSource, IDeserializable, IPresetReader
	{
		/// <summary>
		/// The XML signature of the class
		/// </summary>
		private static class RectangleNames
		{
			public const string typeKey = "S4.Geometry.Rectangle";
			public const string LowerLeftKey = "LowerLeft";
			public const string UpperRightKey = "UpperRight";

			public static Version Version
			{
				get
				{
					return version;
				}
			}

			private static readonly Version version = new Version(1, 0);
		}

		/// <summary>
		/// Default constructor
		/// </summary>
		private Rectangle()
		{
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="other">The rectangle whose corners are taken.</param>
		public Rectangle(IPresetReader other)
		{
			lowerLeft = other.Source;
			upperRight = other.Target;
		}

		/// <summary>
		/// Lower left corner constructor
		/// </summary>
		/// <param name="lowerLeftCorner">The lower left corner of the object.</param>
		/// <param name="upperRightCorner">The upper right corner of the object.</param>
		public Rectangle(Point2D lowerLeftCorner, Point2D upperRightCorner)
		{
			lowerLeft = lowerLeftCorner;
			upperRight = upperRightCorner;
		}

		/// <summary>
		/// Constructor. Constructs a rectangle containing all the points in the enumeration.
		/// </summary>
		/// <param name="points">The points the rectangle should contain</param>
		public Rectangle(IEnumerable<Point2D> points)
		{
			// Enumerates the sequence more than once; First throws InvalidOperationException on an
			// empty sequence.
			lowerLeft = points.First();
			upperRight = points.First();

			foreach (Point2D point in points.Skip(1))
			{
				// Extend may raise Loaded, but no handler can be attached during construction.
				Extend(point);
			}
		}

		/// <summary>
		/// Calculates the extension in x direction
		/// </summary>
		public double Width
		{
			get { return upperRight.X - lowerLeft.X; }
		}

		/// <summary>
		/// Calculates the extension in y direction
		/// </summary>
		public double Height
		{
			get { return upperRight.Y - lowerLeft.Y; }
		}

		private Point2D lowerLeft;

		/// <summary>
		/// Retrieves or sets the lower left point of the object.
		/// Setting an equal value has no effekt
		/// </summary>
		public Point2D Source
		{
			get
			{
				return lowerLeft;
			}

			set
			{
				// Exact floating-point comparison; values that differ only by rounding still count
				// as a change and raise Loaded.
				if (lowerLeft.X == value.X && lowerLeft.Y == value.Y)
				{
					return;
				}
				lowerLeft = value;
				ChangeNotifier.UseAction(LoadedCore);
			}
		}

		private Point2D upperRight;

		/// <summary>
		/// Retrieves or sets the upper right point of the object
		/// Setting an equal value has no effekt
		/// </summary>
		public Point2D Target
		{
			get
			{
				return upperRight;
			}

			set
			{
				if (upperRight.X == value.X && upperRight.Y == value.Y)
				{
					return;
				}
				upperRight = value;
				ChangeNotifier.UseAction(LoadedCore);
			}
		}

		/// <summary>
		/// Implements <see cref="IPresetReader"/>
		/// </summary>
		public event Action Loaded
		{
			add
			{
				LoadedCore += value;
			}

			remove
			{
				LoadedCore -= value;
			}
		}

		private event Action LoadedCore;

		/// <summary>
		/// Checks if a point is inside the rectangle
		/// </summary>
		/// <returns>True if the point is contained in the rectangle</returns>
		public bool Matches(Point2D point)
		{
			double x = point.X;
			double left = lowerLeft.X;
			// Bounds are inclusive, so points on the edge match. The test assumes lowerLeft is at
			// most upperRight on both axes; with swapped corners nothing matches.
			if (x >= left)
			{
				if (point.X <= upperRight.X)
				{
					if (point.Y >= lowerLeft.Y)
					{
						if (point.Y <= upperRight.Y)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Checks if a given rectangle is inside the rectangle
		/// </summary>
		/// <returns>True if the rectangle is contained in the rectangle, false otherwise</returns>
		public bool Compare(IPresetReader other)
		{
			double left = lowerLeft.X;
			double otherLeft = other.Source.X;
			if (left <= otherLeft)
			{
				if (lowerLeft.Y <= other.Source.Y)
				{
					if (upperRight.X >= other.Target.X)
					{
						if (upperRight.Y >= other.Target.Y)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Overwrites the lower left and upper right points of the object
		/// Setting an equal value has no effekt
		/// </summary>
		/// <param name="newLowerLeft">The new lower left point of the object</param>
		/// <param name="newUpperRight">The new upper right point of the object</param>
		public void SetCorners(Point2D newLowerLeft, Point2D newUpperRight)
		{
			double oldLeft = lowerLeft.X;
			double newLeft = newLowerLeft.X;
			if (oldLeft == newLeft)
			{
				double oldBottom = lowerLeft.Y;
				double newBottom = newLowerLeft.Y;
				if (oldBottom == newBottom)
				{
					double oldRight = upperRight.X;
					double newRight = newUpperRight.X;
					if (oldRight == newRight)
					{
						if (upperRight.Y == newUpperRight.Y)
						{
							return;
						}
					}
				}
			}
			// Both corners are assigned before Loaded is raised, so handlers never see a
			// half-updated rectangle; no ordering between the corners is enforced.
			lowerLeft = newLowerLeft;
			upperRight = newUpperRight;
			ChangeNotifier.UseAction(LoadedCore);
		}

		/// <summary>
		/// Overwrites the lower left and upper right points of the object
		/// Setting an equal value has no effekt
		/// </summary>
		/// <param name="corners">The new lower left and upper right points of the object</param>
		public void SetFromStruct(RectangleStruct corners)
		{
			SetCorners(corners.MinCorner, corners.MaxCorner);
		}

		/// <summary>
		/// Makes the rectangle contain the given point
		/// </summary>
		/// <param name="point">The point that should be contained.</param>
		public void Extend(Point2D point)
		{
			double minX = Math.Min(lowerLeft.X, point.X);
			double minY = Math.Min(lowerLeft.Y, point.Y);
			Point2D newLowerLeft = new Point2D(minX, minY);
			// Grows the box to cover the point; e.g. corners (0,0)-(2,2) extended by (3,-1) become
			// (0,-1)-(3,2).
			Point2D newUpperRight = new Point2D(Math.Max(point.X, upperRight.X), Math.Max(point.Y, upperRight.Y));
			SetCorners(newLowerLeft, newUpperRight);
		}

		/// <summary>
		/// Makes the rectangle contain the given rectangle
		/// </summary>
		/// <param name="other">The rectangle that should be contained.</param>
		public void Union(IPresetReader other)
		{
			double minX = Math.Min(other.Source.X, lowerLeft.X);
			double minY = Math.Min(other.Source.Y, lowerLeft.Y);
			Point2D newLowerLeft = new Point2D(minX, minY);
			double maxX = Math.Max(other.Target.X, upperRight.X);
			Point2D newUpperRight = new Point2D(maxX, Math.Max(other.Target.Y, upperRight.Y));
			SetCorners(newLowerLeft, newUpperRight);
		}

		/// <summary>
		/// Checks if a given rectangle is inside the rectangle
		/// </summary>
		/// <returns>True if the rectangle contains the given rectangle, false otherwise</returns>
		public bool Contains(RectangleStruct other)
		{
			double left = lowerLeft.X;
			double otherLeft = other.MinCorner.X;
			if (left <= otherLeft)
			{
				if (lowerLeft.Y <= other.MinCorner.Y)
				{
					if (upperRight.X >= other.MaxCorner.X)
					{
						if (upperRight.Y >= other.MaxCorner.Y)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		private readonly CloneContext metadata = new CloneContext();

		/// <summary>
		/// Retrieves the metadata object
		/// </summary>
		public CloneContext Metadata
		{
			get
			{
				return metadata;
			}
		}

		/// <summary>
		/// Implements <see cref="INamed"/>
		/// </summary>
		public string Title
		{
			get { return "S4.Geometry.Rectangle"; }
		}

		/// <summary>
		/// Implements <see cref="INamed"/>
		/// </summary>
		public Version Owner
		{
			get { return RectangleNames.Version; }
		}

		/// <summary>
		/// Implements <see cref="IFilterSink"/>
		/// </summary>
		public void Apply(IArchive archive, ConfigKey key, ILoadContext context)
		{
			// Loading writes the fields directly and does not raise Loaded.
			Serializer.ReadPoint(archive, key + "LowerLeft", out lowerLeft);
			Serializer.ReadPoint(archive, key + "UpperRight", out upperRight);
		}

		/// <summary>
		/// Implements <see cref="IFilterSource"/>
		/// </summary>
		public void Attach(IArchive archive, ConfigKey key, ISaveContext context)
		{
			Serializer.WritePoint(archive, key + "LowerLeft", lowerLeft);
			Serializer.WritePoint(archive, key + "UpperRight", upperRight);
		}

		private static IDeserializable Create()
		{
			return new Rectangle();
		}

		internal static void RegisterType()
		{
			SerializationHelper.RegisterCreator("S4.Geometry.Rectangle", RectangleNames.Version, Create);
		}
	}

	/// <summary>
	/// Represents a 2d rectangle.
	/// </summary>
	public struct RectangleStruct : IBinaryCodec
	{
		public RectangleStruct(Point2D minCorner, Point2D maxCorner)
		{
			min = minCorner;
			max = maxCorner;
		}

		public Point2D MinCorner
		{
			get { return min; }
		}

		public Point2D MaxCorner
		{
			get { return max; }
		}

		public double Width
		{
			get { return max.X - min.X; }
		}

		public double Height
		{
			get { return max.Y - min.Y; }
		}

		public RectangleStruct WithMinCorner(Point2D minCorner)
		{
			return new RectangleStruct(minCorner, max);
		}

		public RectangleStruct WithMaxCorner(Point2D maxCorner)
		{
			return new RectangleStruct(min, maxCorner);
		}

		public bool Contains(RectangleStruct other)
		{
			double left = min.X;
			double otherLeft = other.MinCorner.X;
			if (left <= otherLeft)
			{
				if (min.Y <= other.MinCorner.Y)
				{
					if (max.X >= other.MaxCorner.X)
					{
						if (max.Y >= other.MaxCorner.Y)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		public bool Contains(IPresetReader other)
		{
			double left = min.X;
			double otherLeft = other.Source.X;
			if (left <= otherLeft)
			{
				if (min.Y <= other.Source.Y)
				{
					if (max.X >= other.Target.X)
					{
						if (max.Y >= other.Target.Y)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		private Point2D min;
		private Point2D max;

		/// <summary>
		/// Returns a new value and leaves this instance unchanged; the array must hold at least 32
		/// bytes.
		/// </summary>
		public IBinaryCodec FromBytes(byte[] data)
		{
			// Layout is four doubles of 8 bytes each in min.X, min.Y, max.X, max.Y order, 32 bytes
			// in total, in the machine's byte order as BitConverter uses it; ToBytes must write
			// the same order.
			double minX = BitConverter.ToDouble(data, 0);
			double minY = BitConverter.ToDouble(data, 8);
			Point2D minCorner = new Point2D(minX, minY);
			Point2D maxCorner = new Point2D(BitConverter.ToDouble(data, 16), BitConverter.ToDouble(data, 24));
			return new RectangleStruct(minCorner, maxCorner);
		}

		public string Encode()
		{
			return "S4.Geometry._2D.RectangleStruct";
		}

		public byte[] ToBytes()
		{
			// The order of these four writes defines the layout that FromBytes reads.
			List<byte> bytes = new List<byte>();
			bytes.AddRange(BitConverter.GetBytes(min.X).ToList());
			bytes.AddRange(BitConverter.GetBytes(min.Y).ToList());
			bytes.AddRange(BitConverter.GetBytes(max.X).ToList());
			bytes.AddRange(BitConverter.GetBytes(max.Y).ToList());
			return bytes.ToArray();
		}
	}

	/// <summary>
	/// Describes a 2D rotation
	/// </summary>
	public partial class Rotation2D : INamed, IFilterSink, IFilterSource, IDeserializable, IPresetEditor
	{
		/// <summary>
		/// Wraps a phasor as given, without normalizing; only the static combinators use this, so
		/// the caller must pass a unit-magnitude value for the rotation to preserve lengths.
		/// </summary>
		private Rotation2D(Complex value)
		{
			phasor = value;
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="other">The object to be copied</param>
		public Rotation2D(Rotation2D other)
		{
			phasor = other.phasor;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public Rotation2D()
		{
			phasor = new Complex(1, 0);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="angle">The value with which the rotation should be initialized</param>
		public Rotation2D(double angle)
		{
			// Stores the angle as the unit phasor cos(angle) + i·sin(angle); an angle of pi/2
			// gives (0, 1).
			phasor = Complex.FromPolarCoordinates(1, angle);
		}

		private Complex phasor;

		/// <summary>
		/// Retrieves or sets the current angle
		/// </summary>
		public double Angle
		{
			get
			{
				// Phase is returned in the range (-pi, pi], so an angle of 3·pi/2 set through the
				// setter or constructor reads back as -pi/2.
				return phasor.Phase;
			}

			set
			{
				// The comparison is against the normalized phase, so setting 2·pi on a zero
				// rotation still counts as a change and raises Changed even though the phasor ends
				// up equal.
				if (phasor.Phase != value)
				{
					phasor = Complex.FromPolarCoordinates(1, value);
					RaiseChanged();
				}
			}
		}

		private readonly CloneContext metadata = new CloneContext();

		/// <summary>
		/// Retrieves the <see cref="CloneContext"/>
		/// </summary>
		public CloneContext Metadata
		{
			get
			{
				return metadata;
			}
		}

		/// <summary>
		/// Implements <see cref="INamed"/>
		/// </summary>
		public string Title
		{
			get { return "S4.Geometry.Rotation2D"; }
		}

		/// <summary>
		/// Implements <see cref="INamed"/>
		/// </summary>
		public Version Owner
		{
			get { return RotationNames.Version; }
		}

		/// <summary>
		/// Implements <see cref="IFilterSink"/>
		/// </summary>
		public void Apply(IArchive archive, ConfigKey key, ILoadContext context)
		{
			double real, imaginary;
			// Loading replaces the phasor without raising Changed, so listeners are not told about
			// a rotation read from an archive.
			archive.GetValue(key + "RotationReal", out real, 0);
			archive.GetValue(key + "RotationImag", out imaginary, 0);
			// Missing keys read as 0, which would give the phasor (0, 0); rotating by that
			// collapses every point to the origin, so both keys must be present in the archive.
			phasor = new Complex(real, imaginary);
		}

		/// <summary>
		/// Implements <see cref="IFilterSource"/>
		/// </summary>
		public void Attach(IArchive archive, ConfigKey key, ISaveContext context)
		{
			archive.PutValue(key + "RotationReal", phasor.Real);
			archive.PutValue(key + "RotationImag", phasor.Imaginary);
		}

		private static IDeserializable Create()
		{
			return new Rotation2D();
		}

		internal static void RegisterType()
		{
			SerializationHelper.RegisterCreator("S4.Geometry.Rotation2D", RotationNames.Version, Create);
		}

		/// <summary>
		/// The signature of <see cref="Rotation2D"/> objects
		/// </summary>
		private static class RotationNames
		{
			public const string typeKey = "S4.Geometry.Rotation2D";
			public const string RealKey = "RotationReal";
			public const string ImagKey = "RotationImag";

			public static Version Version
			{
				get
				{
					return version;
				}
			}

			private static readonly Version version = new Version(1, 0);
		}

		/// <summary>
		/// Raised when the rotation changes
		/// </summary>
		public event Action Changed;

		/// <summary>
		/// Retrieves the inverse rotation
		/// </summary>
		/// <returns>The inverse rotation</returns>
		public Rotation2D Inverse()
		{
			// For a unit phasor the conjugate is the reciprocal, so this undoes the rotation; e.g.
			// (0, 1) for +90° becomes (0, -1) for -90°.
			return new Rotation2D(Complex.Conjugate(phasor));
		}

		/// <summary>
		/// Combines two rotations
		/// </summary>
		/// <returns>The combined rotation</returns>
		public static Rotation2D Combine(Rotation2D first, Rotation2D second)
		{
			// Complex multiplication adds the angles, so the result rotates by first.Angle +
			// second.Angle; 30° combined with 60° gives 90°.
			return new Rotation2D(second.phasor * first.phasor);
		}

		/// <summary>
		/// Applies a rotation to the object
		/// </summary>
		/// <param name="delta">The rotation to be applied to the object</param>
		public void Compose(Rotation2D delta)
		{
			// The object is mutated in place and Changed is raised even when delta is the identity
			// rotation.
			phasor = delta.phasor * phasor;
			RaiseChanged();
		}

		private void RaiseChanged()
		{
			Action handler = Changed;
			if (handler != null)
			{
				handler();
			}
		}
	}
}
