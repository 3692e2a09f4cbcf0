using UnityEngine;

/// <summary>
/// Holds route endpoints and state flags, but its fixed step does nothing.
/// </summary>
public class MapForkliftController : MonoBehaviour
{
    public GameObject start;
    public GameObject end;

    private bool isGoingForward;
    private bool isRotating;

    private void FixedUpdate()
    {
    }
}
