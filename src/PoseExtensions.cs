/*
 * AsView wraps a pose in a new PoseAdapter; ApplyTransform hands the pose to
 * RotationPlacement.ApplyRotation and returns that same instance, not a copy.
 */
namespace BrivaTia
{
	public static class PoseExtensions
	{
		public static IChannelSettings AsView(this PositionOrientation pose)
		{
			return new PoseAdapter(pose);
		}

		public static PositionOrientation ApplyTransform(this PositionOrientation pose, Point3D translation, Quaternion rotation)
		{
			new RotationPlacement(new PositionModel(new Translation(translation)), rotation).ApplyRotation(pose);
			return pose;
		}
	}
}
