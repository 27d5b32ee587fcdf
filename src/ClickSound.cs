/*
 * Plays a click sound on the Button on the same object. Start adds an AudioSource, gives it the
 * clip and hooks PlaySound to the button's click. PlaySound stays silent while the network
 * manager's sound flag is 0.
 */
using UnityEngine;
using UnityEngine.UI;
using Netdll;

public class ClickSound : MonoBehaviour
{
	public AudioClip sound;
	NetManager pNetManager;

	private UnityEngine.UI.Button button
	{
		get
		{
			return GetComponent<UnityEngine.UI.Button>();
		}
	}

	private AudioSource source
	{
		get
		{
			return GetComponent<AudioSource>();
		}
	}

	// Use this for initialization
	void Start () {
		pNetManager = NetManager.GetInst();
		
		gameObject.AddComponent<AudioSource>();
		source.clip = sound;
		source.playOnAwake = false;

		button.onClick.AddListener( () => PlaySound());
	}
	
	public void PlaySound()
	{
		if(pNetManager.m_iSound == 0)
		{
			return;
		}
		source.PlayOneShot(sound);
	}
}
