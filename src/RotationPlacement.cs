/*
 * Turns a PositionOrientation about a fixed pivot. It rotates the model's offset from the pivot's
 * level point, puts the model back relative to the pivot, and turns its orientation by the same
 * quaternion.
 */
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
      Point3D center = rotationPosition.Position.Level;
      // Subtracting the pivot before rotation.Apply and adding it back afterwards makes the
      // rotation act about the pivot rather than the world origin.
      Point3D offset = model.Translation.Level - center;
      Point3D rotated = rotation.Apply(offset);
      model.Translation.Level = center + rotated;
      model.Orientation.Rotate(rotation);
    }
  }
}
