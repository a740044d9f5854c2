/*
 * Holds a child-to-parent frame transformation as a Translation plus a Quaternion orientation.
 * ReadAll rotates a point and then translates it, and ReadChannel undoes the translation first and
 * the rotation second. A Changed event from either part is re-raised as this object's Changed
 * through SubscribeParts, which runs in each constructor and again after loading. The parts are
 * saved and loaded under the instance name plus "Translation" and "Rotation", and Register gives
 * the serializer the default constructor.
 */
using System;

using System.Linq;

namespace BrivaTia
{
	/// <summary>
	/// Position and orientation defines the coordinate transformation from a subsystem (child) to
	/// the parent system.
	/// </summary>
	public class PositionOrientation : INamed, IFilterSink, IFilterSource, IDeserializable, IChannelReader, IFrameOwner
	{
		Translation position;
		Quaternion orientation;

		public PositionOrientation()
		{
			position = new Translation();
			orientation = new Quaternion();
			SubscribeParts();
		}

		/// <summary>
		/// Both inputs are passed to new Translation and Quaternion objects rather than stored, so
		/// only those new parts are subscribed.
		/// </summary>
		public PositionOrientation(Quaternion initOrientation, Translation initPosition)
		{
			position = new Translation(initPosition);
			orientation = new Quaternion(initOrientation);
			SubscribeParts();
		}

		public Translation Translation { get { return position; } }

		public Quaternion Orientation { get { return orientation; } }

		public event Action Changed;
		
		public void SetTranslation(Translation p)
		{
			// A translation with Bass, Mid and Treble all exactly 0 is skipped; otherwise it is
			// passed to Add on the held translation, keeping its subscription.
			if (p.Bass == 0.0 && p.Mid == 0.0 && p.Treble == 0.0)
				return;
			position.Add(p);
		}
		
		public void SetRotation(Quaternion o)
		{
			// A quaternion whose W is exactly 0 is ignored; others go to Rotate on the held
			// orientation.
			if (o.W == 0)
				return;
			
			orientation.Rotate(o);
		}
		
		public CloneContext Metadata
		{
			get{return PropertyStore;}
		}
		
		public string Title
		{
			get{return "S4.Geometry.PositionOrientation";}
		}

		public Version Owner
		{
			get{return PositionOrientationMetadata.Version;}
		}

		public void Apply(IArchive node, ConfigKey instanceName, ILoadContext context)
		{
			// Load replaces the parts and subscribes to the new ones, so changes to the loaded parts
			// raise Changed.
			position.Changed -= ChangeChannel;
			orientation.Changed -= ChangeChannel;
			// Both old parts were unsubscribed above, so they stop raising Changed here;
			// SubscribeParts then attaches the loaded ones, and the swap itself raises no Changed.
			position		= (Translation)SerializationHelper.Load(node, instanceName + "Translation"	, context);
			orientation	= (Quaternion)SerializationHelper.Load(node, instanceName + "Rotation", context);
			SubscribeParts();
		}

		public void Attach(IArchive node, ConfigKey instanceName, ISaveContext context)
		{
			SerializationHelper.Save(position, node, instanceName + "Translation"	, context);
			SerializationHelper.Save(orientation, node, instanceName + "Rotation", context);
		}
		
		static IDeserializable CreateSelf()
		{
			return new PositionOrientation();
		}
		
		internal static void Register()
		{
			SerializationHelper.RegisterCreator("S4.Geometry.PositionOrientation", PositionOrientationMetadata.Version, CreateSelf);
		}		
		
		public Point3D ReadChannel(Point3D point)
		{
			// Steps run in the reverse of ReadAll: ReadAll gives
			// position.Apply(orientation.Apply(p)), so the translation is reverted before the
			// rotation.
			point = position.Revert(point);
			return orientation.Revert(point);
		}

        public Point3D ReadAll(Point3D point)
        {
        	point = orientation.Apply(point);
			return position.Apply(point);
        }
		
		/// <summary>
		/// Must run once per new pair of parts; calling it twice on the same parts would raise
		/// Changed twice for one change.
		/// </summary>
		void SubscribeParts()
		{
			position.Changed += ChangeChannel;
			orientation.Changed += ChangeChannel;
		}
		
		void ChangeChannel()
		{	
			NotifyChanged();
		}
		
		void NotifyChanged()
		{
			
			 if (Changed != null)
			 	Changed();
		}
		
		readonly CloneContext PropertyStore = new CloneContext();

		private static class PositionOrientationMetadata
		{
			public const string TypeName = "S4.Geometry.PositionOrientation";
			public const string TranslationName = "Translation";
			public const string RotationName = "Rotation";

			public static Version Version
			{
				get { return version; }
			}

			private static readonly Version version = new Version(1, 0);
		}
	}
}
