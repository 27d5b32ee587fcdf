using UnityEngine;
using Netdll;

public class Sound_Manager : MonoBehaviour {
	// Use this for initialization

	NetManager pNetManager;
	/// <summary>
	/// -1 forces the first Update to set the volume; any nonzero m_iSound counts as full volume.
	/// </summary>
	float m_fVolume = -1;

	void Start () {
		pNetManager = NetManager.GetInst();
	}

	void Update () 
	{
		if(pNetManager == null) return;

		if(pNetManager.m_iSound != m_fVolume)
		{
			if(pNetManager.m_iSound == 0)
			{
				m_fVolume = 0.0f;
			}
			else
			{
				m_fVolume = 1.0f;
			}
			//GetComponent<AudioListener>() 이걸로 하면 안됨 System으로 해야함
			UnityEngine.AudioListener.volume = m_fVolume;
		}
	}
}
