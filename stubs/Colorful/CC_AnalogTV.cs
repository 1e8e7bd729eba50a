// Stand-in for the Colorful camera effects: CC_AnalogTV, the analog-TV effect (a setting only; nothing is drawn).
using UnityEngine;

public class CC_AnalogTV : MonoBehaviour
{
    public float scanlinesCount;
}
