// Stand-in for NGUI: UIFont (a bitmap font asset, held by labels).
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
