/*
 * Static helpers that wire clicks and set the layer or active state on a GameObject and all its
 * descendants.
 */
using UnityEngine;

public class MainMenuUtil
{
	public	static void AddOnClick( GameObject btn_obj, GameObject p_owner, string func_name )
	{
		if( btn_obj != null && p_owner != null )
		{
			// Each call adds a new UIButtonMessage; nothing is added if either object is null.
			UIButtonMessage btn = btn_obj.AddComponent<UIButtonMessage>();
			btn.trigger = UIButtonMessage.Trigger.OnClick;
			btn.target = p_owner;
			btn.functionName = func_name;
		}
	}

	public static void ChangeLayer( GameObject p_obj, int layer_idx )
	{
		p_obj.layer = layer_idx;
		foreach( Transform n in p_obj.transform )
		{
			ChangeLayer( n.gameObject, layer_idx );
		}
	}

	public static void SetActiveRecursively( GameObject p_obj, bool flg )
	{
		if( p_obj != null )
		{
			// Children are switched before the parent.
			foreach( Transform n in p_obj.transform )
			{
				SetActiveRecursively( n.gameObject, flg );
			}
			p_obj.SetActive( flg );
		}
	}
}
