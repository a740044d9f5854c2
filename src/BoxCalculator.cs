/*
 * Rotates a point by three angles and then translates it by an offset vector.
 */
namespace BrivaTia
{
    internal static class BoxCalculator
    {
        internal static PositionVector Einziel(PositionVector punkt, PositionVector vektor, AngleVector winkel)
        {
            double x = punkt[0], y = punkt[1], z = punkt[2];
            var drehachseZ = new Point3D(0, -1, 0);
            var drehachseY = new Point3D(-1, 0, 0);
            var drehachseX = new Point3D(0, 0, 1);
            var drehungZ = new Quaternion(drehachseZ, winkel[2]);
            var drehungY = new Quaternion(drehachseY, winkel[1]);
            var drehungX = new Quaternion(drehachseX, winkel[0]);
            var dreheVektor = new Point3D(x, y, z);
            // Rotations apply in the order Z, Y, X about the axes (0,-1,0), (-1,0,0) and (0,0,1).
            // Reordering them changes the result, because rotations do not commute.
            var verdreht = drehungZ.Apply(dreheVektor);
            verdreht = drehungY.Apply(verdreht);
            verdreht = drehungX.Apply(verdreht);
            // Translation comes after every rotation, so the offset itself is not rotated.
            var translate = verdreht + new Point3D(vektor[0], vektor[1], vektor[2]);
            return new PositionVector(translate[0], translate[1], translate[2]);
        }
    }
}
