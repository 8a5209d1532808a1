namespace Smooth
{
	/// <summary>
	/// Selects a combination of X, Y and Z axes: all three, a pair, one, or none.
	/// </summary>
	public enum SyncMode
	{
		XYZ,
		XY,
		XZ,
		YZ,
		X,
		Y,
		Z,
		NONE
	}
}
