/*
 * Sets this object's AudioSource volume to 0 or 1 from NetManager.m_iSound, only when the flag
 * changes. Since m_iPlay starts at -1, the first frame applies it.
 */
using UnityEngine;
using Netdll;

public class SoundVolume : MonoBehaviour {

	// Use this for initialization
	NetManager pNetManager;
    int m_iPlay = -1;
    void Start () {
		pNetManager = NetManager.GetInst();
	}

	void Update () {
		if(pNetManager.m_iSound != m_iPlay)
		{
			if(pNetManager.m_iSound == 0)
			{
				this.GetComponent<AudioSource>().volume = 0.0f;
			}
			
			if(pNetManager.m_iSound == 1)
			{
				this.GetComponent<AudioSource>().volume = 1.0f;
			}

			m_iPlay = pNetManager.m_iSound;
		}
    }
}
