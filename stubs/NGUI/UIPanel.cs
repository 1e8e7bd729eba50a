// Stand-in for NGUI: UIPanel (the root rectangle that groups widgets).
public class UIPanel : UIRect
{
}
