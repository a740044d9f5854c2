namespace BrivaTia
{
	/// <summary>
	/// Initialize compilation unit.
	/// </summary>
	public class ModuleInitializer
	{
		static bool initialized;
		
		public ModuleInitializer()
		{
		}

		/// <summary>
		/// Force initialization of unit.
		/// </summary>
		[System.Runtime.CompilerServices.ModuleInitializer]
		public static void Initialize()
		{
			// The flag makes repeated calls do nothing; it is not thread-safe.
			if(initialized)
				return;
			initialized = true;
			
			// insert no code below this line, UNLESS it is registration of a plugin
			
			Bootstrap.Initialize();
			// Each type is registered under its title and version so that saved data can create it
			// again when loaded.
			PositionModel.Register();
			Translation.Register();
			Quaternion.Register();
			Orientation.Register();
			PositionOrientation.Register();
			LineSegment.Register();
			Plane.Register();
			Triangle.Register();
			Box3D.RegisterType();
			HierarchicalCoordinateSystem.Register();
		}
	}
}
