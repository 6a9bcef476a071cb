/*
 * Once at start, adapts this object to the camera's aspect ratio relative to 16:9, either by
 * stretching its height or by shifting it up or down.
 */
using UnityEngine;

public class Align : MonoBehaviour
{
    public Camera cam;
    public enum AlignType
    {
        VerticalFit = 0,
        Top = 1,
        Bottom = 2
    }
    public AlignType AlignMode;

    private void Start()
    {
        switch (AlignMode)
        {
            case AlignType.VerticalFit:
                this.transform.localScale = new Vector3(this.transform.localScale.x, 16f / 9f / cam.aspect, this.transform.localScale.z);
                break;
            case AlignType.Top:
                // At 4:3, 16/9/aspect is 1.333, so the object rises 5 × 0.333 ≈ 1.67 units; at
                // 16:9 it stays put.
                this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y + 5f * (16f / 9f / cam.aspect - 1), this.transform.position.z);
                break;
            case AlignType.Bottom:
                this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y - 5f * (16f / 9f / cam.aspect - 1), this.transform.position.z);
                break;
        }
    }
}
