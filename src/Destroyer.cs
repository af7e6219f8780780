using UnityEngine;

/// <summary>
/// Hides its object once no camera renders it, so things left behind by the moving camera stop
/// drawing.
/// </summary>
public class Destroyer : MonoBehaviour
{
    private void OnBecameInvisible()
    {
        this.gameObject.SetActive(false);
    }
}
