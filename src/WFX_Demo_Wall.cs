/*
 * On click, casts a ray from the mouse against this collider up to 9999 units and places a newly
 * spawned demo particle at the hit, facing along the surface normal.
 */
using UnityEngine;

public class WFX_Demo_Wall : MonoBehaviour {

    public WFX_Demo_New demo;

    void OnMouseDown() {        
        RaycastHit hit = new RaycastHit();
        if (GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 9999))
        {
            GameObject newP = demo.spawnParticle();
            newP.transform.position = hit.point;
            newP.transform.rotation = Quaternion.FromToRotation(Vector3.forward, hit.normal);           
        }
    }
}
