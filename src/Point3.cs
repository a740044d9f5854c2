namespace BrivaTia
{
	/// <summary>
	/// A point in space, such as the acoustic centre of a section's source.
	/// </summary>
	public class Point3
	{
		private readonly double z;

		public Point3(double x, double y, double z)
		{
			this.z = z;
		}

		public double Z
		{
			get
			{
				return this.z;
			}
		}
	}
}
