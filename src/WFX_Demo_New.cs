using UnityEngine;

/// <summary>
/// Holds the effect that the demo wall makes where it is clicked.
/// </summary>
public class WFX_Demo_New : MonoBehaviour
{
    public GameObject particle;

    public GameObject spawnParticle()
    {
        return Instantiate(particle, transform.position, Quaternion.identity);
    }
}
