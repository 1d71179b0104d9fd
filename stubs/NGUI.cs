// Stand-in for the NGUI widgets that the game scene draws with: only the members the scripts call.
using UnityEngine;

public class UILabel : Component
{
	public string text = "";
	public Color color;
}

public class UISprite : Component
{
	public Color color;
}

public class UIInput : Component
{
	public string value = "";
}
