namespace BrivaTia
{
	/// <summary>
	/// Axis-aligned bounds of a set of points: Start() starts the bounds at the first point, Include()
	/// widens them to take in each further point.
	/// </summary>
	public class VertexBuffer
	{
		private double[] minimum = new double[3];

		private double[] maximum = new double[3];

		public VertexBuffer()
		{
		}

		public void Start(PositionVector point)
		{
			for (int i = 0; i < 3; i++)
			{
				this.minimum[i] = point[i];
				this.maximum[i] = point[i];
			}
		}

		public void Include(PositionVector point)
		{
			for (int i = 0; i < 3; i++)
			{
				this.minimum[i] = System.Math.Min(this.minimum[i], point[i]);
				this.maximum[i] = System.Math.Max(this.maximum[i], point[i]);
			}
		}
	}
}
