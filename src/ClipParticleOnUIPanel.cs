/*
 * Clips particle renderers under an NGUI panel to the panel's clip area by swapping in an
 * area-clip shader and passing it the area in world coordinates. The area is applied in LateUpdate
 * while mReClip is set, which it is by default, and again after each ReClip call.
 */
using UnityEngine;

public class ClipParticleOnUIPanel : MonoBehaviour
{
    UIPanel mPanel;

    const string ShaderName = "Bleach/Particles Additive Area Clip";
    Shader mShader;

    [SerializeField]
    bool mReClip = true;

    public void ReClip()
    {
        mReClip = true;
    }

	void Start()
    {
        mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
        if (mPanel && mPanel.hasClipping)
        {
            // The shader is looked up only here, so a panel that gains clipping after Start leaves
            // Clip without a shader and it changes nothing.
            mShader = Shader.Find(ShaderName);            
        }
    }

	
	void LateUpdate()
    {

        if (mPanel && mPanel.hasClipping && mReClip)
        {
            mReClip = false;
            Clip();
        }
	}

    Vector4 CalcClipArea()
    {
        Vector4 clipRegion = mPanel.finalClipRegion;        
        Vector4 rect = new Vector4()
        {
            x = clipRegion.x - clipRegion.z / 2,
            y = clipRegion.y - clipRegion.w / 2,
            z = clipRegion.x + clipRegion.z / 2,
            w = clipRegion.y + clipRegion.w / 2
        };
        Vector3 pos = mPanel.transform.position;
        // Only the x scale is used, for both axes. Example: region (0, 0, 200, 100), panel at (1,
        // 2) with scale 0.01 gives (0, 1.5, 2, 2.5).
        float k = mPanel.transform.lossyScale.x;
        return new Vector4()
        {
            x = pos.x + rect.x * k,
            y = pos.y + rect.y * k,
            z = pos.x + rect.z * k,
            w = pos.y + rect.w * k,
        };
    }

    void Clip()
    {
        Vector4 clipRect = CalcClipArea();
        if (mShader != null)
        {
            foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
            {
                if (r.enabled)
                {
                    Material mat = r.material;
                    if (!mat.shader.name.Equals(ShaderName))
                    {                        
                        mat.shader = mShader;
                    }
                    mat.SetVector("_Area", clipRect);
                }
            }
        }
    }
}
