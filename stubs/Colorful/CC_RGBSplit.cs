// Stand-in for the Colorful camera effects: CC_RGBSplit, the RGB split effect (a setting only; nothing is drawn).
using UnityEngine;

public class CC_RGBSplit : MonoBehaviour
{
    public float amount;
}
