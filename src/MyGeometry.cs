using System;
using System.Collections.Generic;
using System.Linq;

namespace BrivaTia {

	#region --- Translation Class ---

	/// <summary>
	/// Cartesian offset.
	/// </summary>
	public class Translation : INamed, IFilterSink, IFilterSource, IDeserializable, IEqSettings, IBandWriter {

		#region --- Identity ---

		#region ---  Declaration  ---

		private static class TranslationDescriptor {

			public const string FullName = "S4.Geometry.Translation";

			public const string ShortName = "Translation";

			public static Version Descriptor { get { return _version; } }

			static readonly Version _version = new Version( 1, 0 );

		} // class TranslationDescriptor

		#endregion ---  Declaration  ---

		public string Title { get { return TranslationDescriptor.FullName; } }

		public Version Owner { get { return TranslationDescriptor.Descriptor; } }

		#endregion --- Identity ---

		Point3D _data;
		readonly CloneContext _metadata = new CloneContext();

		/// <summary>
		/// The <see cref="Translation"/> instance is created with a zero offset.
		/// </summary>
		public Translation() {
			_data = new Point3D();
		}

		/// <summary>
		/// Create an instance of type <see cref="Translation"/> with other's contents.
		/// </summary>
		/// <param name="other">Instance a copy is made of.</param>
		public Translation( Translation other ) {
			// Point3D is copied by value; the new instance has its own metadata and no listeners.
			_data = other._data;
		}

		/// <summary>
		/// Create a <see cref="Translation"/> instance with a given offset.
		/// </summary>
		/// <param name="offset">Offset to assign to this instance</param>
		public Translation( Point3D offset ) {
			_data = offset;
		}

		/// <summary>
		/// Offset on the x-axis.
		/// </summary>
		public double Bass {
			get {
				return _data.X;
			}
			set {
				// An event is raised only when the component actually changes.
				if( _data.X != value ) {
					_data = _data.WithX( value );
					RaiseChanged();
				}
			}
		}

		/// <summary>
		/// Offset on the y-axis.
		/// </summary>
		public double Mid {
			get {
				return _data.Y;
			}
			set {
				if( _data.Y != value ) {
					_data = _data.WithY( value );
					RaiseChanged();
				}
			}
		}

		/// <summary>
		/// Offset on the z-axis.
		/// </summary>
		public double Treble {
			get {
				return _data.Z;
			}
			set {
				if( _data.Z != value ) {
					_data = _data.WithZ( value );
					RaiseChanged();
				}
			}
		}

		/// <summary>
		/// XYZ offset on three dimensions.
		/// </summary>
		public Point3D Level {
			get {
				return _data;
			}
			set {
				// Unlike the per-axis setters, this always raises Changed, even for an equal
				// value.
				_data = value;
				RaiseChanged();
			}
		}

		/// <summary>
		/// Returns the metadata of this instance.
		/// </summary>
		public CloneContext Metadata {
			get {
				return _metadata;
			}
		}

		/// <summary>
		/// Read this instance from the <paramref name="archive"/>.
		/// </summary>
		/// <param name="archive">Archive to read from.</param>
		/// <param name="key">Key prefix of the stored values.</param>
		/// <param name="context">Context</param>
		public void Apply( IArchive archive, ConfigKey key, ILoadContext context ) {

			// An archive written by Attach under the same key prefix is needed, since both use the
			// prefix plus "Translation".
			Serializer.ReadPoint( archive, key + TranslationDescriptor.ShortName, out _data );

		}

		/// <summary>
		/// Write this instance to the <paramref name="archive"/>.
		/// </summary>
		/// <param name="archive">Archive to write to.</param>
		/// <param name="key">Key prefix of the stored values.</param>
		/// <param name="context">Context</param>
		public void Attach( IArchive archive, ConfigKey key, ISaveContext context ) {

			Serializer.WritePoint( archive, key + TranslationDescriptor.ShortName, _data );

		}

		/// <summary>
		/// Factory method for generic creation of this type.
		/// </summary>
		/// <returns>New instance of this type.</returns>
		static IDeserializable Create() {
			return new Translation();
		}

		/// <summary>
		/// Registers this type such that instances may be created by its type name.
		/// </summary>
		internal static void Register() {
			SerializationHelper.RegisterCreator( TranslationDescriptor.FullName, TranslationDescriptor.Descriptor, new Factory( Create ) );
		}

		Action _changed;

		/// <summary>
		/// Publicly available event that is raised once this instance changes.
		/// </summary>
		public event Action Changed { add { _changed += value; } remove { _changed -= value; } }

		/// <summary>
		/// Adds this offset to the vector.
		/// </summary>
		/// <param name="vector">Vector to translate</param>
		/// <returns>The translated <paramref name="vector"/>.</returns>
		public Point3D Apply( Point3D vector ) {
			return vector + _data;
		}

		/// <summary>
		/// Value assignment of this instance using the other's contents.
		/// </summary>
		/// <param name="other">Other instance's contents assigned to this instance.</param>
		public void Assign( Translation other ) {
			// Raises Changed even when other holds the same offset.
			_data = other._data;
			RaiseChanged();
		}

		/// <summary>
		/// Subtracts this offset from the vector.
		/// </summary>
		/// <param name="vector">Vector to translate</param>
		/// <returns>The translated <paramref name="vector"/>.</returns>
		public Point3D Revert( Point3D vector ) {
			return vector - _data;
		}

		/// <summary>
		/// Returns the inverse translation
		/// </summary>
		/// <returns>A new instance containing the inverted offset.</returns>
		public Translation Negate() {
			// Apply on the negated instance undoes Apply on this one, the same as Revert.
			return new Translation( -_data );
		}

		/// <summary>
		/// Add other to this translation's offset.
		/// </summary>
		/// <param name="other">Other instance to add data from.</param>
		public void Add( Translation other ) {
			_data += other._data;
			RaiseChanged();
		}

		/// <summary>
		/// Add both translations' data.
		/// </summary>
		/// <param name="a">First translation added.</param>
		/// <param name="b">Second translation added.</param>
		/// <returns>New translation instance containing the sum of a and b.</returns>
		public static Translation Sum( Translation a, Translation b ) {
			return new Translation( a._data + b._data );
		}

		/// <summary>
		/// No listener is raised when nobody has subscribed.
		/// </summary>
		void RaiseChanged() {
			if( _changed != null )
				_changed();
		}

	} // class Translation

	#endregion --- Translation Class ---

	#region --- Triangle Class ---

	/// <summary>
	/// 3D Triangle. This type is FIXED TO SIZE THREE.
	/// </summary>
	public class Triangle : INamed, IFilterSink, IFilterSource, IDeserializable {
		#region --- Identity ---

		#region ---  Declarations  ---

		private static class TriangleDescriptor {

			public const string FullName = "S4.Geometry.Triangle";

			public const string ShortName = "Triangle";

			public static Version Descriptor { get { return _version; } }

			static readonly Version _version = new Version( 1, 0 );

		} // class TriangleDescriptor

		#endregion ---  Declarations  ---

		/// <summary>
		/// Type identifier associated to this instance.
		/// </summary>
		public string Title { get { return TriangleDescriptor.FullName; } }

		/// <summary>
		/// Version of this class.
		/// </summary>
		public Version Owner { get { return TriangleDescriptor.Descriptor; } }

		#endregion --- Identity ---

		#region ---  Data  ---

		readonly Point3D[] _points = new Point3D[3];
		readonly CloneContext _metadata = new CloneContext();

		#endregion ---  Data  ---

		/// <summary>
		/// Initialize an instance of <see cref="Triangle"/>. Points
		/// are assigned the default value of <see cref="Point3D"/>.
		/// </summary>
		Triangle() {
			_points[ 0 ] = new Point3D();
			_points[ 1 ] = new Point3D();
			_points[ 2 ] = new Point3D();
		}

		/// <summary>
		/// Create an instance of <see cref="Triangle"/>.
		/// </summary>
		/// <param name="other">Copy contents to this instance from.</param>
		public Triangle( Triangle other ) {
			_points[ 0 ] = other._points[ 0 ];
			_points[ 1 ] = other._points[ 1 ];
			_points[ 2 ] = other._points[ 2 ];
		}

		/// <summary>
		/// Create an instance of <see cref="Triangle"/>.
		/// </summary>
		/// <param name="points">Triangle has three vertices; exactly three points must be provided here.</param>
		public Triangle( IEnumerable<Point3D> points ) {
			// Same rule as the Points setter: exactly the first three items are taken and any
			// further items are ignored.
			var enumerator = points.GetEnumerator();
			enumerator.MoveNext(); _points[ 0 ] = enumerator.Current;
			enumerator.MoveNext(); _points[ 1 ] = enumerator.Current;
			enumerator.MoveNext(); _points[ 2 ] = enumerator.Current;
		}

		/// <summary>
		/// Create an instance of <see cref="Triangle"/>.
		/// </summary>
		/// <param name="a">First point</param>
		/// <param name="b">Second point</param>
		/// <param name="c">Third point</param>
		public Triangle( Point3D a, Point3D b, Point3D c ) {
			_points[ 0 ] = a;
			_points[ 1 ] = b;
			_points[ 2 ] = c;
		}

		/// <summary>
		/// Contents of this triangles. Three points describing a triangle.
		/// </summary>
		public IEnumerable<Point3D> Points {
			get {
				// The internal array itself is returned; callers that cast it back can change
				// points without notification.
				return _points;
			}
			set {
				// Only the first three elements are used; with fewer than three, Current after a
				// failed MoveNext is undefined for the remaining slots.
				var enumerator = value.GetEnumerator();
				enumerator.MoveNext(); _points[ 0 ] = enumerator.Current;
				enumerator.MoveNext(); _points[ 1 ] = enumerator.Current;
				enumerator.MoveNext(); _points[ 2 ] = enumerator.Current;
				ChangeNotifier.UseAction( _changed );
			}
		}

		/// <summary>
		/// Access the i-th point of this triangle.
		/// </summary>
		/// <param name="i">0,1 or 2</param>
		/// <returns>The i-th point of this triangle.</returns>
		public Point3D this[ int i ] {
			get {
				if( i < 0 || i > 2 )
					throw new ArgumentOutOfRangeException();
				return _points[ i ];
			}
			set {
				if( i < 0 || i > 2 )
					throw new ArgumentOutOfRangeException();
				// Components are compared one by one so that writing an equal point raises no
				// event.
				if( value.X != _points[ i ].X || value.Y != _points[ i ].Y || value.Z != _points[ i ].Z ) {
					_points[ i ] = value;
					ChangeNotifier.UseAction( _changed );
				}
			}
		}

		/// <summary>
		/// Area of this triangle.
		/// </summary>
		public double Area {
			get {
				var a = _points[ 1 ] - _points[ 0 ];
				var b = _points[ 2 ] - _points[ 0 ];
				// Half the length of the cross product of two edges from corner 0. Example:
				// (0,0,0), (2,0,0), (0,3,0) give cross (0,0,6), area 3. Collinear points give 0.
				return 0.5 * a.CrossProduct( b ).LengthXYZ;
			}
		}

		/// <summary>
		/// The three sides of this triangle.
		/// </summary>
		public IList<LineSegment> Edges {
			get {
				// Edge i runs from corner i to corner (i+1) mod 3, so the edges are 0-1, 1-2 and
				// 2-0.
				return Enumerable.Range( 0, 3 ).Select( SideWith ).ToList();
			}
		}

		/// <summary>
		/// Returns the metadata of this instance.
		/// </summary>
		public CloneContext Metadata {
			get {
				return _metadata;
			}
		}

		/// <summary>
		/// Read this instance from the <paramref name="archive"/>.
		/// </summary>
		/// <param name="archive">Archive to read from.</param>
		/// <param name="key">Key prefix of the stored values.</param>
		/// <param name="context">Context</param>
		public void Apply( IArchive archive, ConfigKey key, ILoadContext context ) {

			// Points are read into the existing array in place, so its size of three is kept.
			Serializer.ReadPoints( archive, key + TriangleDescriptor.ShortName, _points );

		}

		/// <summary>
		/// Write this instance to the <paramref name="archive"/>.
		/// </summary>
		/// <param name="archive">Archive to write to.</param>
		/// <param name="key">Key prefix of the stored values.</param>
		/// <param name="context">Context</param>
		public void Attach( IArchive archive, ConfigKey key, ISaveContext context ) {

			Serializer.WritePoints( archive, key + TriangleDescriptor.ShortName, _points );

		}

		/// <summary>
		/// Create an instance of type <see cref="Triangle"/>.
		/// </summary>
		/// <returns>New instance of type <see cref="Triangle"/>.</returns>
		static IDeserializable Create() {
			return new Triangle();
		}

		/// <summary>
		/// Registers this type such that instances may be created by its type name.
		/// </summary>
		internal static void Register() {
			SerializationHelper.RegisterCreator( TriangleDescriptor.FullName, TriangleDescriptor.Descriptor, new Factory( Create ) );
		}

		/// <summary>
		/// Side from the corner at <paramref name="cornerIndex"/> to the next corner.
		/// </summary>
		/// <param name="cornerIndex">0,1 or 2</param>
		/// <returns>The side starting at the given corner.</returns>
		LineSegment SideWith( int cornerIndex ) {
			// The modulo wraps corner 2 back to corner 0 to close the triangle.
			return new LineSegment( _points[ cornerIndex ], _points[ (cornerIndex + 1) % 3 ] );
		}

		static List<Point3D> IntersectionPoints( List<EdgeCrossing> intersectableSides ) {
			return intersectableSides.Where( dataSide => dataSide.Side == Slope.Steep )
					.Select( dataSide => dataSide.Vertex ).ToList();
		}

		static List<LineSegment> IntersectableSides( List<EdgeCrossing> intersectableSides ) {
			return intersectableSides.Where( dataSide => dataSide.Side == Slope.Gentle )
					.Select( dataSide => dataSide.Segment ).ToList();
		}

		bool IsCutBy( Plane plane ) {
			return SegmentPlaneExtensions.CrossesPlane( plane, _points[ 0 ], _points[ 1 ] )
				|| SegmentPlaneExtensions.CrossesPlane( plane, _points[ 1 ], _points[ 2 ] )
				|| SegmentPlaneExtensions.CrossesPlane( plane, _points[ 0 ], _points[ 2 ] );
		}

		List<EdgeCrossing> ComputeSideAndCornerStuff( Plane plane, IList<LineSegment> edges ) {
			var intersectableSides = new List<EdgeCrossing>();
			for( int i = 0; i < 3; i++ ) {
				Slope slope;
				var crossing = SegmentPlaneExtensions.IntersectSegment( edges[ i ], plane, out slope );
				intersectableSides.Add( new EdgeCrossing( slope, crossing, edges[ i ] ) );
			}
			return intersectableSides;
		}

		LineSegment SegmentOrNull( IList<Point3D> points ) {
			// Only X and Y are compared, so two points that differ only in Z count as equal and
			// yield null.
			if( points[ 0 ].X == points[ 1 ].X && points[ 0 ].Y == points[ 1 ].Y )
				return null;
			return new LineSegment( points[ 0 ], points[ 1 ] );
		}

		/// <summary>
		/// Returns the edge that follows the shortest one in cyclic order; on ties the earlier edge
		/// in the order 0-1, 1-2, 2-0 wins. Example: lengths 1, 2, 3 give the edge from points[1]
		/// to points[2].
		/// </summary>
		LineSegment EdgeAfterShortest( IList<Point3D> points ) {
			var first = (points[ 0 ] - points[ 1 ]).LengthXYZ;
			var second = (points[ 1 ] - points[ 2 ]).LengthXYZ;
			var third = (points[ 2 ] - points[ 0 ]).LengthXYZ;
			if( first <= second && first <= third )
				return new LineSegment( points[ 1 ], points[ 2 ] );
			if( second <= third && second <= first )
				return new LineSegment( points[ 2 ], points[ 0 ] );
			return new LineSegment( points[ 0 ], points[ 1 ] );
		}

		Action _changed;

		/// <summary>
		/// Public event to register triangle changes.
		/// </summary>
		public event Action Changed { add { _changed += value; } remove { _changed -= value; } }

		class EdgeCrossing {
			public Slope Side { get; private set; }
			public Point3D Vertex { get; private set; }
			public LineSegment Segment { get; set; }
			public EdgeCrossing( Slope side, Point3D vertex, LineSegment segment ) {
				Side = side;
				Vertex = vertex;
				Segment = segment;
			}
		}

	} // class Triangle

	#endregion --- Triangle Class ---

	#region --- Orientation Class ---

	/// <summary>
	/// Persistable orientation.
	/// </summary>
	public class Orientation : INamed, IFilterSink, IFilterSource, IDeserializable, IChannelReader, IFrameOwner {

		#region --- Identity ---

		#region ---  Declaration  ---

		private static class OrientationDescriptor {

			public const string FullName = "S4.Geometry.Orientation";
			
			public const string ShortName = "Orientation";

			public static Version Descriptor { get { return _version; } }

			static readonly Version _version = new Version( 1, 0 );

		} // class OrientationDescriptor

		#endregion ---  Declaration  ---

		/// <summary>
		/// Type identifier associated to this instance.
		/// </summary>
		public string Title { get { return OrientationDescriptor.FullName; } }

		/// <summary>
		/// Version of this class.
		/// </summary>
		public Version Owner { get { return OrientationDescriptor.Descriptor; } }

		#endregion --- Identity ---

		Quaternion _dataOrientation;
		readonly CloneContext _metadata = new CloneContext();

		/// <summary>
		/// Create a new orientation instance.
		/// </summary>
		public Orientation() {
			// Default is a zero-angle rotation about the z-axis, i.e. no rotation.
			_dataOrientation = new Quaternion( new Point3D( 0d, 0d, 1d ), 0d );
			// Changes made directly on the quaternion returned by Frame are forwarded to this
			// instance's listeners.
			_dataOrientation.Changed += DirectionChanged;
		}

		/// <summary>
		/// Create a new orientation instance.
		/// Content is assigned from <paramref name="directionToBe"/>.
		/// </summary>
		/// <param name="directionToBe">Rotation.</param>
		public Orientation( Quaternion directionToBe ) {
			// A copy is taken so that later changes to the caller's quaternion do not affect this
			// orientation.
			_dataOrientation = new Quaternion( directionToBe );
			_dataOrientation.Changed += DirectionChanged;
		}

		/// <summary>
		/// Orientation.
		/// </summary>
		public Quaternion Frame {
			get {
				return _dataOrientation;
			}
		}

		/// <summary>
		/// Returns the metadata of this instance.
		/// </summary>
		public CloneContext Metadata {
			get {
				return _metadata;
			}
		}

		/// <summary>
		/// Read this instance from the <paramref name="archive"/>.
		/// </summary>
		/// <param name="archive">Archive to read from.</param>
		/// <param name="key">Key prefix of the stored values.</param>
		/// <param name="context">Context</param>
		public void Apply( IArchive archive, ConfigKey key, ILoadContext context ) {

			// Loading replaces the quaternion object; DirectionChanged is moved to the new one, so
			// changes made through Frame after a load still raise Changed.
			_dataOrientation.Changed -= DirectionChanged;
			_dataOrientation = (Quaternion)SerializationHelper.Load( archive, key + OrientationDescriptor.ShortName, context );
			_dataOrientation.Changed += DirectionChanged;

		}

		/// <summary>
		/// Write this instance to the <paramref name="archive"/>.
		/// </summary>
		/// <param name="archive">Archive to write to.</param>
		/// <param name="key">Key prefix of the stored values.</param>
		/// <param name="context">Context</param>
		public void Attach( IArchive archive, ConfigKey key, ISaveContext context ) {

			SerializationHelper.Save( _dataOrientation, archive, key + OrientationDescriptor.ShortName, context );

		}

		/// <summary>
		/// Create a new instance of this type.
		/// </summary>
		/// <returns>New instance of type <see cref="Orientation"/>.</returns>
		static IDeserializable Create() {
			return new Orientation();
		}

		/// <summary>
		/// Registers this type such that instances may be created by its type name.
		/// </summary>
		internal static void Register() {
			SerializationHelper.RegisterCreator( OrientationDescriptor.FullName, OrientationDescriptor.Descriptor, new Factory( Create ) );
		}

		Action _changed;

		/// <summary>
		/// Callback when this instance has changed.
		/// </summary>
		public event Action Changed { add { _changed += value; } remove { _changed -= value; } }

		/// <summary>
		/// Assign a new value to this orientation. A rotation with zero angle is ignored.
		/// </summary>
		/// <param name="orientation">Rotation to assign.</param>
		public void SetFrame( Quaternion orientation ) {
			// A zero angle is taken as "no rotation given" and is ignored, so an orientation can
			// never be reset to identity through this method.
			if( orientation.Angle != 0d ) {
				// Assign copies into the existing quaternion rather than replacing it, so the
				// DirectionChanged subscription made in the constructor stays attached.
				_dataOrientation.Assign( orientation );
				RaiseChanged();
			}
		}

		/// <summary>
		/// Transforms the vector backwards by this orientation.
		/// </summary>
		/// <param name="vector">Vector to transform.</param>
		/// <returns>The transformed vector.</returns>
		public Point3D ReadChannel( Point3D vector ) {
			return _dataOrientation.Revert( vector );
		}

		/// <summary>
		/// Transforms the vector forward by this orientation.
		/// </summary>
		/// <param name="vector">Vector to transform.</param>
		/// <returns>The transformed vector.</returns>
		public Point3D ReadAll( Point3D vector ) {
			return _dataOrientation.Apply( vector );
		}

		void DirectionChanged() {
			RaiseChanged();
		}

		void RaiseChanged() {
			if( _changed != null )
				_changed();
		}

	} // class Orientation

	#endregion --- Orientation Class ---

	#region --- Plane Class ---

	/// <summary>
	/// Represents a plane in 3d.
	/// </summary>
	public class Plane : INamed, IFilterSink, IFilterSource, IDeserializable {
		#region --- Identity ---

		#region ---  Declarations  ---

		static class PlaneDescriptor {
			public const string FullName = "S4.Geometry.Plane";
			public const string NormalVectorName = "NormalVector";
			public const string DistanceName = "DistanceFromOrigin";

			public static Version Descriptor { get { return _version; } }

			static readonly Version _version = new Version( 1, 0 );
		}

		#endregion ---  Declarations  ---

		/// <summary>
		/// Type identifier associated to this instance.
		/// </summary>
		public string Title {
			get { return PlaneDescriptor.FullName; }
		}

		/// <summary>
		/// Version of this class.
		/// </summary>
		public Version Owner {
			get { return PlaneDescriptor.Descriptor; }
		}

		#endregion --- Identity ---

		#region ---  Load and Save  ---

		/// <summary>
		/// Read this instance from the <paramref name="archive"/>.
		/// </summary>
		/// <param name="archive">Archive to read from.</param>
		/// <param name="key">Key prefix of the stored values.</param>
		/// <param name="context">Context</param>
		public void Apply( IArchive archive, ConfigKey key, ILoadContext context ) {

			// A missing distance reads as 0, putting the plane through the origin.
			Serializer.ReadPoint( archive, key + PlaneDescriptor.NormalVectorName, out _normalVector );
			archive.GetValue( key + PlaneDescriptor.DistanceName, out _distanceFromOrigin, 0d );

		}

		/// <summary>
		/// Write this instance to the <paramref name="archive"/>.
		/// </summary>
		/// <param name="archive">Archive to write to.</param>
		/// <param name="key">Key prefix of the stored values.</param>
		/// <param name="context">Context</param>
		public void Attach( IArchive archive, ConfigKey key, ISaveContext context ) {

			Serializer.WritePoint( archive, key + PlaneDescriptor.NormalVectorName, _normalVector );
			archive.PutValue( key + PlaneDescriptor.DistanceName, _distanceFromOrigin );

		}

		#endregion ---  Load and Save  ---

		/// <summary>
		/// Create an instance of <see cref="Plane"/> at z equals zero with
		/// the normal being a positive z-vector.
		/// </summary>
		public Plane() {
			_normalVector = new Point3D( 0d, 0d, 1d );
			_distanceFromOrigin = 0d;
		}

		/// <summary>
		/// Create an instance of <see cref="Plane"/>.
		/// </summary>
		/// <param name="other">Other instance to assign this instance to</param>
		public Plane( Plane other ) {
			// The copy keeps its own fresh metadata and has no listeners; only normal and distance
			// are copied.
			_normalVector = other._normalVector;
			_distanceFromOrigin = other._distanceFromOrigin;
		}

		/// <summary>
		/// Create an instance of <see cref="Plane"/>
		/// </summary>
		/// <param name="normal">Normal of this plane.</param>
		/// <param name="distanceFromOrigin">Distance from the origin in the direction of normal</param>
		/// <exception cref="System.Exception">Distance from origin is geometrically always to be positive</exception>
		public Plane( Point3D normal, double distanceFromOrigin ) {
			// The field initializer has already set the metadata; this assignment replaces it with
			// a second new instance.
			_metadata = new CloneContext();
			if( distanceFromOrigin < 0 )
				throw new Exception( "Distances are per definition always positive" );
			_normalVector = normal.Normalized();
			_distanceFromOrigin = distanceFromOrigin;
		}

		/// <summary>
		/// Create an instance of <see cref="Plane"/> through a point, spanned by two vectors.
		/// </summary>
		/// <param name="normal">Point on the plane; the normal points to its side.</param>
		/// <param name="spanVecA">First span vector.</param>
		/// <param name="spanVecB">Second span vector.</param>
		/// <exception cref="System.Exception">The span vectors are collinear.</exception>
		public Plane( Point3D normal, Point3D spanVecA, Point3D spanVecB ) {
			_metadata = new CloneContext();

			var cross = spanVecA.CrossProduct( spanVecB );
			// Collinear or zero span vectors give a zero cross product, which has no direction to
			// normalize.
			if( cross.LengthXYZ == 0 )
				throw new Exception( "The two span vectors must not be collinear." );
			// The normal is flipped so that it points toward the side of the given point; a point
			// exactly on the origin-facing boundary (dot product zero) takes the negated cross
			// product.
			if( normal.DotProduct( cross ) > 0 )
				_normalVector = cross.Normalized();
			else
				_normalVector = -cross.Normalized();
			// The distance is the normal's projection of the point, so it can come out negative
			// when the point lies on the far side of the origin, unlike the other constructor
			// which throws on negative distances. Example: normal (0,0,1) and point (0,0,-2) give
			// -2.
			_distanceFromOrigin = _normalVector.DotProduct( normal );
		}

		Point3D _normalVector;
		double _distanceFromOrigin;
		readonly CloneContext _metadata = new CloneContext();

		/// <summary>
		/// The normal vector of this plane must not equal zero.
		/// </summary>
		public Point3D Normal {
			get {
				return _normalVector;
			}
			set {
				// A zero vector cannot be normalized, so it is rejected instead of being stored.
				if( value.LengthXYZ != 0 ) {
					var toAssign = value.Normalized();
					// Double.Epsilon is the smallest positive double, so any nonzero difference
					// raises the event; only an exactly equal normal is ignored.
					if( (toAssign - _normalVector).LengthXYZ >= Double.Epsilon ) {
						_normalVector = toAssign;
						RaiseChanged( PlaneChange.Normal );
					}
				} else
					throw new Exception( "The normal vector must not be zero." );
			}
		}

		/// <summary>
		/// The distance from the origin; must not be negative.
		/// </summary>
		public double Distance {
			get {
				return _distanceFromOrigin;
			}
			set {
				if( value < 0d )
					throw new Exception( "Distances are per definition always positive" );
				// Listeners are told only when the value really differs.
				if( _distanceFromOrigin != value ) {
					_distanceFromOrigin = value;
					RaiseChanged( PlaneChange.Distance );
				}
			}
		}

		/// <summary>
		/// Compute a distance of a point from this instance.
		/// </summary>
		/// <param name="point">Point.</param>
		/// <returns>Non-negative distance of the point from this plane.</returns>
		public double ChangedInternal( Point3D point ) {
			// Signed distance along the unit normal, made non-negative. Example: normal (0,0,1),
			// distance 2, point (0,0,5) gives |2 - 5| = 3. This holds only while the normal is
			// unit length, which the constructors and the Normal setter keep by normalizing.
			return Math.Abs( _distanceFromOrigin - _normalVector.DotProduct( point ) );
		}

		Action<PlaneChange> _changed;

		/// <summary>
		/// The placement has changed; either with the normal vector or the distance from the origin.
		/// </summary>
		event Action<PlaneChange> Changed { add { _changed += value; } remove { _changed -= value; } }

		/// <summary>
		/// Returns the metadata of this instance.
		/// </summary>
		public CloneContext Metadata {
			get {
				return _metadata;
			}
		}

		/// <summary>
		/// Create a new instance of this type.
		/// </summary>
		/// <returns>New instance of type <see cref="Plane"/>.</returns>
		static IDeserializable Create() {
			return new Plane();
		}

		/// <summary>
		/// Registers this type such that instances may be created by its type name.
		/// </summary>
		internal static void Register() {
			SerializationHelper.RegisterCreator( PlaneDescriptor.FullName, PlaneDescriptor.Descriptor, new Factory( Create ) );
		}

		/// <summary>
		/// Part of the plane that has changed.
		/// </summary>
		public enum PlaneChange { Distance = 0, Normal = 1 }

		void RaiseChanged( PlaneChange args ) {
			if( _changed != null )
				_changed( args );
		}

	}

	#endregion --- Plane Class ---
}
