/*
 * Converts between yaw, pitch and roll angles and a Quaternion. FromEulerAngles makes one
 * axis-angle quaternion per angle about the fixed axes declared at the end of the class and
 * multiplies them through Compose. ToEulerAngles builds the rotation-matrix entries of a
 * quaternion and reads the angles back with Asin and Atan2.
 */
using System;

using System.Linq;

namespace BrivaTia
{
	public static class EulerConversions
	{
		public static Quaternion FromEulerAngles(double yaw, double pitch, double roll)
		{
			return Compose(yaw, pitch, roll, YawAxis, PitchAxis, RollAxis);
		}

		internal static Quaternion Compose(double yaw, double pitch, double roll, Point3D yawAxis, Point3D pitchAxis, Point3D rollAxis)
		{
			Quaternion rollRotation = new Quaternion(rollAxis, roll);
			Quaternion pitchRotation = new Quaternion(pitchAxis, pitch);
			Quaternion yawRotation = new Quaternion(yawAxis, yaw);
			// Roll is multiplied with pitch first and that product with yaw; quaternion products
			// do not commute, so another order gives another rotation.
			return Quaternion.Multiply(Quaternion.Multiply(rollRotation, pitchRotation), yawRotation);
		}

		public static System.Tuple<double, double, double> ToEulerAngles(Quaternion q) {
	        double w = q.Components.Scalar;
	        double x = q.Components.Vector[0];
	        double y = q.Components.Vector[1];
	        double z = q.Components.Vector[2];

	        // Each entry is clamped to [-1, 1] so rounding cannot push Asin out of its domain; the
	        // identity quaternion gives 1 on the diagonal and 0 elsewhere, hence angles (0, 0, 0).
	        double r11 = 1.0 - 2.0*(y*y + z*z);
	        r11 = Math.Min(1.0, Math.Max(-1.0, r11));
	        
	        double r12 = 2.0*(x*y - w*z);
	        r12 = Math.Min(1.0, Math.Max(-1.0, r12));
	        
	        double r21 = 2.0*(w*z + x*y);
	        r21 = Math.Min(1.0, Math.Max(-1.0, r21));

	        double r22 = 1.0 - 2.0*(x*x + z*z);
	        r22 = Math.Min(1.0, Math.Max(-1.0, r22));
	        
	        double r31 = 2.0*(-w*y + x*z);
	        r31 = Math.Min(1.0, Math.Max(-1.0, r31));
	        
	        double r32 = 2.0*(w*x + y*z);
	        r32 = Math.Min(1.0, Math.Max(-1.0, r32));

	        double r33 = 1.0 - 2.0*(x*x + y*y);
	        r33 = Math.Min(1.0, Math.Max(-1.0, r33));

	        var alpha_x = Math.Asin(-r32);
	        
	        double alpha_y, alpha_z;
	        // Within 1e-7 of ±π/2 the other two angles cannot be told apart, so alpha_y is fixed
	        // at 0 and the remaining turn goes into alpha_z.
	        if(Math.Abs(alpha_x - Math.PI/2.0) < 1e-7 || Math.Abs(alpha_x + Math.PI/2.0) < 1e-7)
	        {
				alpha_y = 0.0;
				alpha_z = Math.Atan2(r21, r11);
	        }
	        else
	        {
				alpha_y = Math.Atan2(r31, r33);
				alpha_z = Math.Atan2(-r12, r22);
	        }
	        
	        // The tuple order is alpha_z, alpha_x, alpha_y.
	        return new System.Tuple<double, double, double>(alpha_z, alpha_x, alpha_y);
		}

		private static readonly Point3D RollAxis = new Point3D(0.0, -1.0, 0.0);
		private static readonly Point3D PitchAxis = new Point3D(-1.0, 0.0, 0.0);
		private static readonly Point3D YawAxis = new Point3D(0.0, 0.0, 1.0);
	}
}
