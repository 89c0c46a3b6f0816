// Stand-in for the NGUI interface plug-in (UIWidget, UISprite, UITexture, UIButtonMessage): widgets
// keep their sprite name, colour and texture, nothing is drawn; a button message sends its function
// to its target when the button is clicked (the host program's `click` does what NGUI's camera does
// for a touched collider).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public void MakePixelPerfect() { }
}

public class UISprite : UIWidget
{
	public string spriteName = "";
}

public class UITexture : UIWidget
{
	public Material material = new Material();
	public Texture mainTexture { get { return material != null ? material.mainTexture : null; } }
}

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick }
	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	void OnClick()
	{
		if (trigger == Trigger.OnClick && target != null && !string.IsNullOrEmpty(functionName)) target.SendMessage(functionName, gameObject);
	}
}
