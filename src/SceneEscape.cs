/*
 * On Android, the Escape or Menu key or a call to Butten_Exit shows oMainOn and hides oMainOff.
 * UserInfo, declared here too, has no members.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Runtime;

using Netdll;

/// <summary>
/// 게임 종료 창
/// </summary>

public class SceneEscape : MonoBehaviour
{
    public GameObject oMainOn, oMainOff;

    void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu))
            {
                Butten_Exit();
            }
        }
    }

    public void Butten_Exit()
    {
        oMainOn.SetActive(true);
        oMainOff.SetActive(false);
    }
}




public class UserInfo : MonoBehaviour
{
}
