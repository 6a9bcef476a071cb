using UnityEngine;

/// <summary>
/// Sorting is imperative for 3d depth when all camera are perspective
/// and finding other solution to do this, is a nightmare
/// </summary>
public class SortingLayerFor3d : MonoBehaviour {
	public string sortingLayerName;
	public int sortingOrder;
	protected void Start () {
		renderer.sortingLayerName = sortingLayerName;
		renderer.sortingOrder = sortingOrder;
	}
}
