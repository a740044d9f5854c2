/*
 * Chains coordinate-frame transformations in an ordered linked list and acts as one transformation
 * itself, being an IFrameOwner too. ReadChannel passes a point through the children from first to
 * last, and ReadAll passes it from last to first. Each child's Changed event is re-raised as this
 * object's Changed, whether the child came through AddChild or through loading in Apply. Children
 * are saved and loaded as one collection under the instance name plus "Systems", and Register lets
 * the serializer create empty instances by type name.
 */
using System;
using System.Collections.Generic;

using System.Linq;

namespace BrivaTia
{
	
	/// <summary>
	/// Transformation Operator that can be concateneded
	/// </summary>
	public class HierarchicalCoordinateSystem : INamed, IFilterSink, IFilterSource, IDeserializable, IChannelReader, IFrameOwner
	{
		public event Action Changed;
		
		/// <summary>
		/// Insertion order defines the chain: the first child is applied first by ReadChannel and
		/// last by ReadAll.
		/// </summary>
		readonly LinkedList<IFrameOwner> transformations = new LinkedList<IFrameOwner>();

		public void AddChild(IFrameOwner transformation)
		{
			transformation.Changed += OnOperatorChanged;
			transformations.AddLast(transformation);
			NotifyChanged();
		}
		
		public void RemoveLastChild()
		{
			// Last() is the LINQ extension, so calling this on an empty chain throws
			// InvalidOperationException before anything is changed.
			transformations.Last().Changed -= OnOperatorChanged;
			transformations.RemoveLast();
			NotifyChanged();
		}		
		
		public Point3D ReadChannel(Point3D coords)
		{
			foreach(var operator_ in transformations)
				coords = operator_.ReadChannel(coords);
			return coords;
		}

		public Point3D ReadAll(Point3D pointInHigherSystem)
		{
			// Reverse order mirrors ReadChannel: with children A then B, ReadChannel gives B(A(p))
			// while ReadAll gives A(B(p)).
			foreach(var operator_ in transformations.Reverse())
				pointInHigherSystem = operator_.ReadAll(pointInHigherSystem);
			return pointInHigherSystem;
		}
		
		public CloneContext Metadata
		{
			get{return configValues;}
		}
		
		public string Title
		{
			get{return "S4.Geometry.HierarchicalCoordinateSystems";}
		}

		public Version Owner
		{
			get{return HierarchicalMetadata.Version;}
		}

		public void Apply(IArchive node, ConfigKey instanceName, ILoadContext context)
		{
			// Loaded children are subscribed to Changed, like children added through
			// AddChild.
			SerializationHelper.LoadCollection<IFrameOwner>(transformations, node, instanceName + "Systems", context);
			foreach (var operator_ in transformations)
			{
				// Removing before adding leaves exactly one subscription per child, even for a
				// child already subscribed through AddChild; loading itself raises no Changed.
				operator_.Changed -= OnOperatorChanged;
				operator_.Changed += OnOperatorChanged;
			}
		}

		public void Attach(IArchive node, ConfigKey instanceName, ISaveContext context)
		{
			SerializationHelper.SaveCollection<IFrameOwner>(transformations, node, instanceName + "Systems", context);
		}
		
		static IDeserializable CreateSelf()
		{
			return new HierarchicalCoordinateSystem();
		}
		
		internal static void Register()
		{
			SerializationHelper.RegisterCreator("S4.Geometry.HierarchicalCoordinateSystems", HierarchicalMetadata.Version, CreateSelf);
		}
		
		private void NotifyChanged()
		{
			 if (Changed != null)
			 	Changed();
		}
		
		private void OnOperatorChanged()
		{
			this.NotifyChanged();
		}
		
		readonly CloneContext configValues = new CloneContext();

		private static class HierarchicalMetadata
		{
			public const string TypeName = "S4.Geometry.HierarchicalCoordinateSystems";
			public const string ChildrenName = "Systems";

			public static Version Version
			{
				get { return version; }
			}

			private static readonly Version version = new Version(1, 0);
		}
	}
	
}
