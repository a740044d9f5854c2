/*
 * Holds roll, pitch and yaw, which are set once in the constructor.
 * QuaternionConverter.ToEulerAngles returns its results in this form, in radians.
 */
namespace BrivaTia
{
  public class EulerAngles
  {
    public EulerAngles(double aRoll, double aPitch, double aYaw)
    {
      Roll = aRoll;
      Pitch = aPitch;
      Yaw = aYaw;
    }

    public double Roll
    {
      private set;
      get;
    }

    public double Pitch
    {
      private set;
      get;
    }

    public double Yaw
    {
      private set;
      get;
    }
  }
}
