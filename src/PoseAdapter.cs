/*
 * Exposes a PositionOrientation through IChannelReader and IChannelSettings, forwarding each
 * member to the wrapped pose without state of its own.
 */
using System;


namespace BrivaTia
{
	internal class PoseAdapter : IChannelReader, IChannelSettings
	{
		private readonly PositionOrientation pose;

		public PoseAdapter(PositionOrientation pose)
		{
			this.pose = pose;
		}

		public IEqSettings Gain
		{
			get { return pose.Translation; }
		}

		public IBandSettings Tone
		{
			get { return pose.Orientation; }
		}

		public event Action Changed
		{
			// Handlers are added to the pose's own event, so removing one needs the same delegate
			// there.
			add { pose.Changed += value; }
			remove { pose.Changed -= value; }
		}

		public Point3D ReadChannel(Point3D point)
		{
			return pose.ReadChannel(point);
		}

		public Point3D ReadAll(Point3D point)
		{
			return pose.ReadAll(point);
		}
	}
}
