namespace BrivaTia
{
	/// <summary>
	/// A point in space, such as the acoustic centre of a section's source.
	/// </summary>
	public class Point3
	{
		private readonly double x;

		private readonly double y;

		private readonly double z;

		public Point3(double x, double y, double z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public double X
		{
			get
			{
				return this.x;
			}
		}

		public double Y
		{
			get
			{
				return this.y;
			}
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
