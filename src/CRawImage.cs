/*
 * Shows a texture in a RawImage panel that exists once per scene. Awake registers the instance for
 * GetInst and Start hides the panel. Image only swaps the texture and leaves the panel hidden or
 * shown as it was.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Netdll;

/// <summary>
/// RawImage
/// </summary>
public class CRawImage : MonoBehaviour
{
    private static CRawImage inst = null;
    
    public GameObject m_MyObj;
    public RawImage m_Rimage;

    void Awake()
    {
        inst = this;
    }

    public static CRawImage GetInst()
    {
        return inst;
    }

    void Start()
    {
        m_MyObj.SetActive(false);
    }

    // func-------------------------------------------------------
    public void Image(Texture2D in_Texture)
    {
        m_Rimage.texture = in_Texture;
    }
}
