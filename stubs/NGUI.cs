// Stand-in for NGUI, the UI library, which is not here: a label's text and a sprite's width.
using UnityEngine;

public class UILabel : Component
{
    public string text;
}

public class UISprite : Component
{
    public int width;
}
