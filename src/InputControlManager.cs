/*
 * Singleton holding key bindings, action bar keys and the analog axis type as public fields. Only
 * vert_input is computed, once per frame in Update, from whichever keys up and down are bound to
 * at that moment.
 */
using UnityEngine;

/// <summary>
/// Holds the key bindings and reads the vertical input axis each frame.
/// </summary>
public class InputControlManager : MonoBehaviour {
    public static InputControlManager current { get; private set; }

    [Header("Key Bindings")]
    public KeyCode jump = KeyCode.Space;
    public KeyCode attack = KeyCode.Mouse0;
    public KeyCode dash = KeyCode.LeftShift;
    public KeyCode interact = KeyCode.E;
    public KeyCode up = KeyCode.W, down = KeyCode.S;

    [Header("Action Bar")]
    public KeyCode actionBar_0 = KeyCode.Alpha1;
    public KeyCode actionBar_1 = KeyCode.Alpha2;
    public KeyCode actionBar_2 = KeyCode.Alpha3;
    public KeyCode actionBar_3 = KeyCode.Alpha4;
    public KeyCode actionBar_4 = KeyCode.Alpha5;
    public KeyCode actionBar_5 = KeyCode.Alpha6;

    [Header("Axis")]
    public AnalogAxisType axisType = AnalogAxisType.Axis_Mouse;
    public float vert_input = 0;

    private void Awake() => current = this;

    /// <summary>
    /// Holding W alone gives 1 and S alone gives -1; holding both or neither gives 0.
    /// </summary>
    private void Update() => vert_input = (Input.GetKey(up) ? 1 : 0) - (Input.GetKey(down) ? 1 : 0);
}
