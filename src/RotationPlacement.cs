namespace BrivaTia
{
  public class RotationPlacement
  {
    private readonly PositionModel rotationPosition;
    private readonly Quaternion rotation;

    public RotationPlacement(PositionModel aPosition, Quaternion aRotation)
    {
      Guard.ThrowIfNullNamed(aPosition, "rotationPosition");
      Guard.ThrowIfNullNamed(aRotation, "rotation");
      rotationPosition = aPosition;
      rotation = aRotation;
    }

    public void ApplyRotation(PositionOrientation model)
    {
      // The model is orbited about the pivot: its offset is rotated, the pivot is added back, and
      // then its own orientation is turned by the same rotation.
      Point3D center = rotationPosition.Position.ab;
      Point3D offset = model.Translation.ab - center;
      Point3D rotated = rotation.bd(offset);
      model.Translation.ab = center + rotated;
      model.Orientation.d(rotation);
    }
  }
}
