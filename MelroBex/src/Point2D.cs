/*
 * Plain pair of doubles for a 2D point.
 */
namespace MelroBex
{
	public struct Point2D
	{
		public double X;
		public double Y;
	}
}
