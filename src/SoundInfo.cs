/*
 * Mirrors NetManager.m_iSound, where 0 means off, in an on/off pair of objects and in this
 * object's AudioSource. Start applies the flag, SoundSave flips it and stores it in PlayerPrefs
 * under SOUND_INFO, and Update keeps everything in step every frame. m_iPlay records the last
 * state applied to the audio, 1 playing and -1 stopped. Play or Stop therefore runs only on a
 * change instead of restarting the clip each frame.
 */
using UnityEngine;
using Netdll;

/// <summary>
/// 사운드 설정
/// </summary>
public class SoundInfo : MonoBehaviour {
	private static SoundInfo inst = null;

	public GameObject oSoundOn,oSoundOff;

	NetManager pNetManager;

	AudioSource audio;
	int m_iPlay;

	void Awake()
	{
		inst = this;
	}
	//==========================================================================
	public static SoundInfo GetInst()
	{
		return inst;
	}

	// Use this for initialization
	void Start () {
        pNetManager = NetManager.GetInst();

        // Every use of audio and of the two objects is null-checked, so the component works
        // without an AudioSource or with either object unassigned.
        audio = GetComponent<AudioSource>();

		if(pNetManager.m_iSound == 0)
		{
			if(oSoundOn != null)
			{
				oSoundOn.SetActive(false);
			}

			if(oSoundOff != null)
			{
				oSoundOff.SetActive(true);
			}

			if(audio != null)
			{
				audio.Stop();
			}

			m_iPlay = -1;
		}
		else
		{
			if(oSoundOn != null)
			{
				oSoundOn.SetActive(true);
			}
			
			if(oSoundOff != null)
			{
				oSoundOff.SetActive(false);
			}

			if(audio != null)
			{
				audio.Play();
			}

			m_iPlay = 1;
		}
	}

	public void SoundSave()
	{
        pNetManager = NetManager.GetInst();

        if (pNetManager.m_iSound == 0)
		{
			pNetManager.m_iSound = 1;
			if(audio != null)
			{
				audio.Play();
			}
			m_iPlay = 1;
		}
		else
		{
			pNetManager.m_iSound = 0;
			if(audio != null)
			{
				audio.Stop();
			}
			m_iPlay = -1;
		}

		// Written after the flip, so the saved value is always 0 or 1.
		PlayerPrefs.SetInt("SOUND_INFO", pNetManager.m_iSound);

		if(pNetManager.m_iSound == 0)
		{
			if(oSoundOn != null)
			{
				oSoundOn.SetActive(false);
			}
			
			if(oSoundOff != null)
			{
				oSoundOff.SetActive(true);
			}
		}
		else
		{
			if(oSoundOn != null)
			{
				oSoundOn.SetActive(true);
			}
			
			if(oSoundOff != null)
			{
				oSoundOff.SetActive(false);
			}
		}
	}

	void Update()
	{
        pNetManager = NetManager.GetInst();

        // Any non-zero flag counts as on here, while SoundVolume acts only on 0 and 1.
        if (pNetManager.m_iSound == 0)
		{
			if(oSoundOn != null)
			{
				oSoundOn.SetActive(false);
			}
			
			if(oSoundOff != null)
			{
				oSoundOff.SetActive(true);
			}

			if(m_iPlay == -1)
			{
			}
			else
			{
				m_iPlay = -1;
				if(audio != null)
				{
					audio.Stop();
				}
			}
		}
		else
		{
			if(oSoundOn != null)
			{
				oSoundOn.SetActive(true);
			}
			
			if(oSoundOff != null)
			{
				oSoundOff.SetActive(false);
			}

			if(m_iPlay == 1)
			{
			}
			else
			{
				m_iPlay = 1;
				if(audio != null)
				{
					audio.Play();
				}
			}
		}
	}
}
