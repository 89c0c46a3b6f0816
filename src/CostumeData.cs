/*
 * Maps a costume index to Resources paths for a texture and a model prefab, and reskins a
 * character to that costume. The two name tables run parallel and are indexed by eMdl, and the
 * integer constants repeat the enum's values. ChangeModel sets the main texture of the character's
 * skinned mesh. It then takes the mesh from a temporary instance of the costume prefab and
 * reorders the existing bones to match that mesh by name. The temporary instance is destroyed
 * afterwards.
 */
using UnityEngine;

/// <summary>
/// 着せ替えデータ：テクスチャ・モデル参照名２重定義しているので注意
/// テクスチャ・モデルを増やした場合、ここに追加する事
/// </summary>

public class CostumeData
{
	public enum eMdl
	{
		None = -1,
		Ninja,//忍者
		Pilot,//パイロット
		Santa,//サンタクロース
		Zombie,//ゾンビ
		Lady,//レディ
		Halloween,//ハロウィン
		Max
	}

	public const int eMdl_None = -1;
	public const int eMdl_Ninja = 0;
	public const int eMdl_Pilot = (eMdl_Ninja+1);
	public const int eMdl_Santa = (eMdl_Pilot+1);
	public const int eMdl_Zombie = (eMdl_Santa+1);
	public const int eMdl_Lady = (eMdl_Zombie+1);
	public const int eMdl_Halloween = (eMdl_Lady+1);
	public const int eMdl_Max = (eMdl_Halloween+1);

	public static string[] gTextureName = new string[]{
		"kiwich_ninjya",
		"kiwich_hikousi",
		"kiwich_santa",
		"kiwich_zonbi",
		"kiwich_gaga",
		"kiwich_all_halloween"
	};

	public static string[] gMdlName = new string[]{
		"pc00mdxxxx_kiwi_ninjya",
		"pc01mdxxxx_kiwi_hikousi",
		"pc02mdxxxx_kiwi_santa",
		"pc00mdxxxx_kiwi_zonbi",
		"pc00mdxxxx_kiwi_gaga",
		"pc03mdxxxx_kiwi_haloween"
	};
    /// <summary>
    /// An index outside 0 to 5 falls back to Ninja; for example 6 (Max) returns the Ninja path.
    /// </summary>
    public static string GetTextureName(int idx)
    {
        if (idx < 0 || idx >= (int)eMdl.Max)
        {
            idx = (int)eMdl.Ninja;
        }
        return "Costume/" + gTextureName[idx];
    }

    public static string GetMdlName(int idx)
    {
        if (idx < 0 || idx >= (int)eMdl.Max)
        {
            idx = (int)eMdl.Ninja;
        }
        return "Costume/" + gMdlName[idx];
    }

    /// <summary>
    /// テクスチャとモデルを差し替える。
    /// </summary>

    public static void ChangeModel( GameObject p_body , int costume_idx )
	{
        if (p_body == null)
        {
            return;
        }
        // Unlike the name getters, an invalid index leaves the character unchanged.
        if (costume_idx < 0 || costume_idx >= (int)eMdl.Max)
        {
            return;
        }

		SkinnedMeshRenderer obj_src = p_body.GetComponentInChildren<SkinnedMeshRenderer>();
		if( obj_src != null ) {

            Material mtl_src = obj_src.material;
            if (mtl_src != null)
            {
                Texture tex_new = Resources.Load(GetTextureName(costume_idx)) as Texture;
                if (tex_new != null)
                {
                    mtl_src.mainTexture = tex_new;
                }
                // These four costumes set the shader's _Outline value to 0.002; the others keep
                // the material's current value.
                if (costume_idx == (int)eMdl.Halloween || costume_idx == (int)eMdl.Santa || costume_idx == (int)eMdl.Lady || costume_idx == (int)eMdl.Pilot)
                {
                    mtl_src.SetFloat("_Outline", 0.002f);
                }
            }
            GameObject obj_mdl = Resources.Load(GetMdlName(costume_idx)) as GameObject;
            if (obj_mdl != null)
            {
		        GameObject obj_tmp = (GameObject)GameObject.Instantiate(obj_mdl);
                SkinnedMeshRenderer obj_new = obj_tmp.GetComponentInChildren<SkinnedMeshRenderer>();

		        obj_src.sharedMesh = obj_new.sharedMesh;
		        
                Transform[] tr_list_src = obj_src.bones;
		        Transform[] tr_list_new = obj_new.bones;
		        // A bone whose name differs at position i is swapped with the first later source
		        // bone of the same name, so the array follows the new mesh's bone order. With
		        // source [A,B,C] and new [A,C,B], position 1 finds C at 2 and gives [A,C,B]. If no
		        // match is found, the bone is left in place.
		        for( int i=0;i<tr_list_new.Length;i++  )
		        {
			        if( tr_list_new[i].name != tr_list_src[i].name )
			        {
				        for( int j=i+1;j<tr_list_src.Length;j++)
				        {
					        if( tr_list_new[i].name == tr_list_src[j].name )
					        {
						        Transform tr_swap = tr_list_src[j];
						        tr_list_src[j] = tr_list_src[i];
						        tr_list_src[i] = tr_swap;
						        break;
					        }
				        }
			        }
		        }
		        obj_src.bones = tr_list_src;

		        GameObject.Destroy(obj_tmp);
            }
        }
	}
}
