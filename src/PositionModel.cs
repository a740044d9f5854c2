/*
 * Models a coordinate frame that differs from its parent only by a translation held in one
 * Translation object. ReadChannel hands points to that translation's Revert and ReadAll to its
 * Apply, and Changed raised by the held translation is re-raised as this model's Changed. Loading
 * swaps in a deserialized translation and moves the subscription to it; saving writes it under the
 * instance name plus "Position".
 */
using System;


namespace BrivaTia
{
	/// <summary>
	/// Represents only a translation coordinate system transformation. Rotation is not considered.
	/// </summary>
	public class PositionModel : INamed, IFilterSink, IFilterSource, IDeserializable, IChannelReader, IFrameOwner
	{
		public event Action Changed;

		public PositionModel()
		{
			position = new Translation(new Point3D(0.0, 0.0, 0.0));
			position.Changed += OnPositionChanged;
		}

		public PositionModel(Translation initPosition)
		{
			// The given translation is passed to a new Translation rather than stored, and only
			// the new object is subscribed.
			position = new Translation(initPosition);
			position.Changed += OnPositionChanged;
		}
		
		public Translation Position
		{
			get{return position;}
		}
		
		/// <summary>
		/// Passes p to Add on the held translation instead of replacing it, so the subscription
		/// made in the constructor stays valid.
		/// </summary>
		public void SetPosition(Translation p)
		{
			position.Add(p);
		}

		public Point3D ReadChannel(Point3D point)
		{
			return position.Revert(point);
		}

		public Point3D ReadAll(Point3D point)
		{
			return position.Apply(point);
		}
		
		public CloneContext Metadata
		{
			get{return propertyStore;}
		}
		
		public string Title
		{
			get{return "S4.Geometry.Position";}
		}

		public Version Owner
		{
			get{return PositionMetadata.Version;}
		}

		public void Apply(IArchive node, ConfigKey instanceName, ILoadContext context)
		{
			// The loaded translation is subscribed, so its later changes raise Changed.
			position.Changed -= OnPositionChanged;
			// The old translation is unsubscribed first so it no longer raises Changed here; the
			// swap itself raises no Changed.
			position        = (Translation)SerializationHelper.Load(node, instanceName + "Position", context);
			position.Changed += OnPositionChanged;
		}

		public void Attach(IArchive node, ConfigKey instanceName, ISaveContext context)
		{
			SerializationHelper.Save(position, node, instanceName + "Position", context);
		}
		
		static IDeserializable CreateSelf()
		{
			return new PositionModel();
		}
		
		internal static void Register()
		{
			SerializationHelper.RegisterCreator("S4.Geometry.Position", PositionMetadata.Version, CreateSelf);	
		}
		
		void NotifyChanged()
		{
			
			 // Changed stays null until a handler is added, so the check keeps a change with no
			 // subscribers from throwing.
			 if (Changed != null)
			 	Changed();
		}
		
		void OnPositionChanged()
		{
			NotifyChanged();
		}
		
		private Translation position;
		private readonly CloneContext	propertyStore		= new CloneContext();

		private static class PositionMetadata
		{
			public const string TypeName = "S4.Geometry.Position";
			public const string PositionName = "Position";

			public static Version Version
			{
				get { return version; }
			}

			private static readonly Version version = new Version(1, 0);
		}
	}
}
