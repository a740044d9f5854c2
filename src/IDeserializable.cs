namespace BrivaTia
{
	/// <summary>
	/// An object that SerializationHelper can create by its registered type name, load and save.
	/// </summary>
	public interface IDeserializable : INamed, IFilterSink, IFilterSource
	{
	}
}
