/*
 * Maps each point of a Triangle through an IFrameOwner into a new Triangle: ApplyReverseTo uses
 * ReadAll, ApplyForwardTo uses ReadChannel.
 */
using System.Linq;

namespace BrivaTia
{
	public static class TransformSequenceExtensions
	{
		public static Triangle ApplyReverseTo(this IFrameOwner transformation, Triangle triangle)
		{
			return new Triangle(triangle.Points.Select(point => transformation.ReadAll(point)));
		}

		public static Triangle ApplyForwardTo(this IFrameOwner transformation, Triangle triangle)
		{
			return new Triangle(triangle.Points.Select(point => transformation.ReadChannel(point)));
		}
	}
}
