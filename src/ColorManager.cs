/*
 * Holds inspector-set colors for the circle's outer and inner parts, and a list of spin colors.
 */
using UnityEngine;

public class ColorManager : SingletonPersistent<ColorManager> {

    [Tooltip("the outer color of the circle")]
    public Color outerCircle;

    [Tooltip("the inner color of the circle")]
    public Color innerCircle;

    [Tooltip("list color for spin")]
    public Color[] spin;

	void Awake () {
	}

}
