/*
 * Swaps a projector's caustics texture each frame, after Awake gives the projector a new material
 * from causticsShader that carries the old material's properties.
 */
using UnityEngine;

[RequireComponent(typeof(Projector))]
public class CausticsProjector : MonoBehaviour
{
    public Shader causticsShader;

    public Texture2D[] causticsTextures;
	 
	 Projector pr;
		void Awake ()
		{
		    pr = GetComponent<Projector>();
			 
			 Material og = pr.material;
			 
			 pr.material = new Material(causticsShader);
			 pr.material.CopyPropertiesFromMaterial(og);
		}
		 
		void Update ()
		{
			 // Steps through ten textures per second and wraps: at 2.37 s with 16 textures, the
			 // index is 23 % 16 = 7.
			 int currentTextureNo = Mathf.FloorToInt(Time.time * 10) % causticsTextures.Length;
			 pr.material.SetTexture("_MainTex", causticsTextures[currentTextureNo]);
		}
	
}
