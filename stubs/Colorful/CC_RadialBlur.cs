// Stand-in for the Colorful camera effects: CC_RadialBlur, the radial blur effect (a setting only; nothing is drawn).
using UnityEngine;

public class CC_RadialBlur : MonoBehaviour
{
    public float amount;
}
