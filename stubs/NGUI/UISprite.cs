// Stand-in for NGUI: UISprite, UI2DSprite and UITexture (image widgets holding what they show).
using UnityEngine;

public class UISprite : UIWidget
{
    public string spriteName;
}

public class UI2DSprite : UIWidget
{
    public Sprite sprite2D;
    public Material material;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}
