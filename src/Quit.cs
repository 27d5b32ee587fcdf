/*
 * Calls Application.Quit on every frame while the component is enabled; the editor ignores that
 * call.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

using Netdll;

/// <summary>
/// 게임 종료
/// </summary>
public class Quit : MonoBehaviour
{
    void Update()
    {
        Application.Quit();
    }
}
