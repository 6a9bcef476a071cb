using UnityEngine;

public class CameraLobby : MonoBehaviour
{
    private void Start()
    {
        Camera c = this.GetComponent<Camera>();
        c.orthographicSize = 4.5f / 0.5f * 0.9876543209876543f / c.aspect;
    }
}
