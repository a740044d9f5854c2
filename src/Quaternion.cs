using System;

namespace BrivaTia
{
	/// <summary>
	/// The two parts of a quaternion: the scalar w and the vector (x, y, z).
	/// </summary>
	public struct Matrix3
	{
		readonly double _scalar;
		readonly Point3D _vector;

		public Matrix3(double scalar, Point3D vector)
		{
			_scalar = scalar;
			_vector = vector;
		}

		public double Scalar { get { return _scalar; } }

		public Point3D Vector { get { return _vector; } }
	}

	/// <summary>
	/// A rotation in space as a mutable unit quaternion. Apply turns a vector by the rotation
	/// (q v q*), Revert turns it back.
	/// </summary>
	public class Quaternion : INamed, IFilterSink, IFilterSource, IDeserializable, IBandSettings
	{
		const string TypeName = "S4.Geometry.Quaternion";
		static readonly Version TypeVersion = new Version(1, 0);

		double _w, _x, _y, _z;
		readonly CloneContext _metadata = new CloneContext();

		/// <summary>
		/// The identity: no rotation.
		/// </summary>
		public Quaternion()
		{
			_w = 1.0;
		}

		/// <summary>
		/// A copy of the values; the listeners of <paramref name="other"/> are not taken over.
		/// </summary>
		public Quaternion(Quaternion other)
		{
			_w = other._w;
			_x = other._x;
			_y = other._y;
			_z = other._z;
		}

		/// <summary>
		/// The rotation by <paramref name="angle"/> radians about <paramref name="axis"/>, right-handed.
		/// A zero axis gives the identity.
		/// </summary>
		public Quaternion(Point3D axis, double angle)
		{
			double length = axis.LengthXYZ;
			if (length == 0.0)
			{
				_w = 1.0;
				return;
			}
			double sine = Math.Sin(angle / 2.0) / length;
			_w = Math.Cos(angle / 2.0);
			_x = axis.X * sine;
			_y = axis.Y * sine;
			_z = axis.Z * sine;
		}

		Quaternion(double w, double x, double y, double z)
		{
			_w = w;
			_x = x;
			_y = y;
			_z = z;
		}

		public event Action Changed;

		public string Title { get { return TypeName; } }

		public Version Owner { get { return TypeVersion; } }

		public CloneContext Metadata { get { return _metadata; } }

		public double W { get { return _w; } }

		public Matrix3 Components { get { return new Matrix3(_w, new Point3D(_x, _y, _z)); } }

		/// <summary>
		/// The rotation angle in radians, 0 to 2 pi.
		/// </summary>
		public double Angle
		{
			get
			{
				double w = _w / Norm();
				return 2.0 * Math.Acos(Math.Max(-1.0, Math.Min(1.0, w)));
			}
		}

		/// <summary>
		/// The unit rotation axis; the z-axis when there is no rotation.
		/// </summary>
		public Point3D Axis
		{
			get
			{
				Point3D vector = new Point3D(_x, _y, _z);
				if (vector.LengthXYZ == 0.0)
					return new Point3D(0.0, 0.0, 1.0);
				return vector.Normalized();
			}
		}

		/// <summary>
		/// The rotation that applies <paramref name="first"/> and then <paramref name="second"/>,
		/// i.e. the product second * first.
		/// </summary>
		public static Quaternion Multiply(Quaternion first, Quaternion second)
		{
			return Product(second, first);
		}

		static Quaternion Product(Quaternion p, Quaternion q)
		{
			return new Quaternion(
				p._w * q._w - p._x * q._x - p._y * q._y - p._z * q._z,
				p._w * q._x + p._x * q._w + p._y * q._z - p._z * q._y,
				p._w * q._y - p._x * q._z + p._y * q._w + p._z * q._x,
				p._w * q._z + p._x * q._y - p._y * q._x + p._z * q._w);
		}

		double Norm()
		{
			double norm = Math.Sqrt(_w * _w + _x * _x + _y * _y + _z * _z);
			return norm == 0.0 ? 1.0 : norm;
		}

		Quaternion Inverse()
		{
			double squared = _w * _w + _x * _x + _y * _y + _z * _z;
			if (squared == 0.0)
				squared = 1.0;
			return new Quaternion(_w / squared, -_x / squared, -_y / squared, -_z / squared);
		}

		/// <summary>
		/// Turns <paramref name="vector"/> by this rotation.
		/// </summary>
		public Point3D Apply(Point3D vector)
		{
			Quaternion result = Product(Product(this, new Quaternion(0.0, vector.X, vector.Y, vector.Z)), Inverse());
			return new Point3D(result._x, result._y, result._z);
		}

		/// <summary>
		/// Turns <paramref name="vector"/> back by this rotation; the inverse of Apply.
		/// </summary>
		public Point3D Revert(Point3D vector)
		{
			Quaternion result = Product(Product(Inverse(), new Quaternion(0.0, vector.X, vector.Y, vector.Z)), this);
			return new Point3D(result._x, result._y, result._z);
		}

		/// <summary>
		/// Turns this rotation further by <paramref name="delta"/> (this first, then delta).
		/// </summary>
		public void Rotate(Quaternion delta)
		{
			Quaternion result = Multiply(this, delta);
			SetValues(result._w, result._x, result._y, result._z);
		}

		/// <summary>
		/// Takes over the values of <paramref name="other"/>.
		/// </summary>
		public void Assign(Quaternion other)
		{
			SetValues(other._w, other._x, other._y, other._z);
		}

		void SetValues(double w, double x, double y, double z)
		{
			_w = w;
			_x = x;
			_y = y;
			_z = z;
			ChangeNotifier.UseAction(Changed);
		}

		public void Apply(IArchive archive, ConfigKey key, ILoadContext context)
		{
			double w, x, y, z;
			archive.GetValue(key + "W", out w, 1.0);
			archive.GetValue(key + "X", out x, 0.0);
			archive.GetValue(key + "Y", out y, 0.0);
			archive.GetValue(key + "Z", out z, 0.0);
			SetValues(w, x, y, z);
		}

		public void Attach(IArchive archive, ConfigKey key, ISaveContext context)
		{
			archive.PutValue(key + "W", _w);
			archive.PutValue(key + "X", _x);
			archive.PutValue(key + "Y", _y);
			archive.PutValue(key + "Z", _z);
		}

		static IDeserializable Create()
		{
			return new Quaternion();
		}

		internal static void Register()
		{
			SerializationHelper.RegisterCreator(TypeName, TypeVersion, new Factory(Create));
		}

		Point3D IBandSettings.Band { get { return Axis; } }

		double IBandSettings.Frequency { get { return Angle; } }

		Point3D IBandSettings.SetBand(Point3D point)
		{
			return Apply(point);
		}

		Point3D IBandSettings.ResetBand(Point3D point)
		{
			return Revert(point);
		}

		public override string ToString()
		{
			return "(" + _w + "; " + _x + ", " + _y + ", " + _z + ")";
		}
	}
}
