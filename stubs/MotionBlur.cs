// Stand-in for the MotionBlur image effect of Unity's Standard Assets, which is not on these
// machines: it holds the blur amount that SmoothFollow sets; nothing is drawn.
using UnityEngine;

public class MotionBlur : MonoBehaviour
{
	public float blurAmount;
}
