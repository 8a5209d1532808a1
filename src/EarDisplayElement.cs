/*
 * Holds a reference to the Animator used for an ear display.
 */
using UnityEngine;

public class EarDisplayElement : MonoBehaviour {
	[Header("Ear Conditionals")]
    public Animator _earAnimator = null;
}
