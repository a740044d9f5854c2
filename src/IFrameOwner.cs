using System;

namespace BrivaTia
{
	/// <summary>
	/// A persistable coordinate frame: ReadChannel maps a point from the parent frame into this
	/// frame, ReadAll maps it back from this frame to the parent. Frames can be chained in a
	/// <see cref="HierarchicalCoordinateSystem"/>, which listens to Changed.
	/// </summary>
	public interface IFrameOwner : INamed, IFilterSink, IFilterSource, IDeserializable, IChannelReader
	{
		event Action Changed;
	}
}
