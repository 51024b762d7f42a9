/*
 * Scrolls a UITexture's UV rect at a constant rate per second.
 */
using UnityEngine;

public class MoveTextureUV: MonoBehaviour
{
	public UITexture myTexture;
	public float moveX;
	public float moveY;

	private void FixedUpdate(){

		if(myTexture != null){
			// Offset derives from elapsed time, e.g. moveX 0.5 at 4 s gives 2.
			myTexture.uvRect = new Rect(moveX*Time.time,moveY*Time.time,1,1) ;
		}
	}

}
