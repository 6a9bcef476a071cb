/*
 * Sets orthographic size to 5 at 16:9, growing as aspect narrows.
 */
using UnityEngine;

public class CameraLobby : MonoBehaviour
{
    private void Start()
    {
        Camera c = this.GetComponent<Camera>();
        c.orthographicSize = 5f * 16f / 9f / c.aspect;
    }
}
