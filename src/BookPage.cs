/*
 * At startup, hands its page index and both textures to BookScene, then destroys its own game
 * object.
 */
using UnityEngine;


// NGUIにするから捨てるプログラム
public class BookPage : MonoBehaviour {

    public int mPageIdx;
    public Texture    mPageTexture;
    public Texture    mTextTexture;

    // Use this for initialization
    void Start () {
        BookScene.AddPageTexture( mPageIdx, mPageTexture, mTextTexture );
        Destroy( gameObject );
    }

}
