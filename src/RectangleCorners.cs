/*
 * Returns the two mixed corners of a rectangle read through Source and Target: (Source.X,
 * Target.Y) and (Target.X, Source.Y).
 */
namespace BrivaTia
{
	public static class RectangleCorners
	{
		public static Point2D LowerLeftCorner(this IPresetReader rect)
		{
			Point2D bl = rect.Source;
			return new Point2D(bl.X, rect.Target.Y);
		}
		public static Point2D UpperRightCorner(this IPresetReader rect)
		{
			Point2D tr = rect.Target;
			return new Point2D(tr.X, rect.Source.Y);
		}
	}
}
