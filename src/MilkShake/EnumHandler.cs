using UnityEngine;

namespace MilkShake
{
	/// <summary>
	/// A shake normally moves through these states in declared order.
	/// </summary>
	public enum ShakeState
	{
		FadingIn, Sustained, FadingOut, Stopped
	}

	//Keep this order for inspector reasons
	public enum ShakeType
	{
		OneShot,
		Sustained
	}
}
