// Stand-in for NGUI: UILabel (a text widget; as in the game's modified NGUI, OnTextUpdate is raised when text is set).
using System;
using UnityEngine;

public class UILabel : UIWidget
{
    public int fontSize = 16;
    public int maxLineCount;
    public bool supportEncoding = true;
    public NGUIText.SymbolStyle symbolStyle = NGUIText.SymbolStyle.Normal;

    private string mText = "";
    private UIFont mFont;
    private Font mTrueTypeFont;

    public event Action<string> OnTextUpdate;

    public string text
    {
        get { return mText; }
        set
        {
            mText = value ?? "";
            if (OnTextUpdate != null)
            {
                OnTextUpdate(mText);
            }
        }
    }

    /// <summary>A label draws with one font: setting the bitmap font drops the dynamic one.</summary>
    public UIFont bitmapFont
    {
        get { return mFont; }
        set
        {
            mFont = value;
            mTrueTypeFont = null;
        }
    }

    public Font trueTypeFont
    {
        get { return mTrueTypeFont; }
        set
        {
            mTrueTypeFont = value;
            mFont = null;
        }
    }
}
