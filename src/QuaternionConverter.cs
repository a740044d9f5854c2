/*
 * Converts between Euler angles and quaternions. FromEulerAngles builds one axis-angle quaternion
 * per angle, about Z, negative Y and X, and returns X·(Y·Z). ToEulerAngles takes pitch from asin.
 * If the pitch is within 1e-7 of ±π/2, it uses a separate roll formula and fixes yaw at 0.
 * Otherwise it computes roll and yaw with atan2. Every helper clamps its terms to [-1, 1] first.
 */
using System;

namespace BrivaTia
{
  public class QuaternionConverter
  {
    private static readonly Point3D zAxis = new Point3D(0.0, 0.0, 1.0);
    /// <summary>
    /// The Y rotation is built about -Y, not +Y.
    /// </summary>
    private static readonly Point3D negativeYAxis = new Point3D(0.0, -1.0, 0.0);
    private static readonly Point3D xAxis = new Point3D(1.0, 0.0, 0.0);

    public Quaternion FromEulerAngles(double aRotationZ, double aRotationY, double aRotationX)
    {
      Quaternion rotationZ = new Quaternion(zAxis, aRotationZ);
      Quaternion rotationY = new Quaternion(negativeYAxis, aRotationY);
      Quaternion rotationX = new Quaternion(xAxis, aRotationX);
      return Quaternion.Multiply(rotationX, Quaternion.Multiply(rotationY, rotationZ));
    }

    public EulerAngles ToEulerAngles(Quaternion aQuaternion)
    {
      // Components holds w as Scalar and (x, y, z) as Vector, indexed 0 to 2.
      Matrix3 components = aQuaternion.Components;
      double w = components.Scalar;
      Point3D vector = components.Vector;
      double x = vector[0];
      double y = vector[1];
      double z = vector[2];
      double pitch = CalculatePitch(w, x, y, z);
      double roll;
      double yaw;
      if (IsGimbalLock(pitch))
      {
        // At ±π/2, roll and yaw describe the same turn, so the whole turn is reported as roll and
        // yaw is set to 0.
        roll = CalculateGimbalLockRoll(w, x, y, z);
        yaw = 0.0;
      }
      else
      {
        roll = CalculateRoll(w, x, y, z);
        yaw = CalculateYaw(w, x, y, z);
      }
      return new EulerAngles(roll, pitch, yaw);
    }

    private static bool IsGimbalLock(double aAngle)
    {
      // Asin returns values in [-π/2, π/2]. A pitch of π/2 − 5e-8 counts as gimbal lock, while π/2
      // − 1e-6 does not.
      return Math.Abs(aAngle - Math.PI / 2.0) < 1e-07 || Math.Abs(aAngle + Math.PI / 2.0) < 1e-07;
    }

    private static double CalculateYaw(double w, double x, double y, double z)
    {
      double denominator = Clamp(1.0 - 2.0 * (x * x + y * y));
      double numerator = Clamp(2.0 * (w * x + y * z));
      return Math.Atan2(numerator, denominator);
    }

    private static double CalculateRoll(double w, double x, double y, double z)
    {
      double denominator = Clamp(1.0 - 2.0 * (y * y + z * z));
      double numerator = Clamp(2.0 * (w * z + x * y));
      return Math.Atan2(numerator, denominator);
    }

    private static double CalculateGimbalLockRoll(double w, double x, double y, double z)
    {
      double numerator = Clamp(2.0 * (x * y - w * z));
      double denominator = Clamp(1.0 - 2.0 * (x * x + z * z));
      return Math.Atan2(-numerator, denominator);
    }

    private static double CalculatePitch(double w, double x, double y, double z)
    {
      // The sine is 2(xz − wy). Clamping keeps rounding just past ±1 from turning Asin into NaN;
      // e.g. 1.0000000002 becomes 1, giving π/2.
      double sine = Clamp(2.0 * (-w * y + x * z));
      return Math.Asin(sine);
    }

    /// <summary>
    /// Limits a value to [-1, 1]; e.g. 1.3 gives 1, -2 gives -1, and 0.4 is unchanged.
    /// </summary>
    private static double Clamp(double aValue)
    {
      return Math.Min(1.0, Math.Max(-1.0, aValue));
    }
  }
}
