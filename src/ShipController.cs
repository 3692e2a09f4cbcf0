/*
 * Moves a ship along the x axis at the shared ship speed and gives it one target, or two when
 * crane two is owned, at distinct randomly chosen spawn points.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShipController : MonoBehaviour
{
    public GameObject targetPrefab;
    public List<Transform> spawns = new List<Transform>();
    private int targetCount;

    public void Awake()
    {
        if (GameController.ownsCraneTwo)
        {
            targetCount = 2;
        } else
        {
            targetCount = 1;
        }
        InitTargets();
    }

    private void FixedUpdate()
    {
        if (transform.position.x > 150)
        {
            Destroy(this.gameObject);
        }
        Vector3 targetPosition = new Vector3(transform.position.x + GameController.curShipSpeed, transform.position.y, transform.position.z);
        // Lerping by 0.1 towards x plus the speed moves the ship a tenth of curShipSpeed per step,
        // which is 1 unit at the starting speed of 10.
        transform.position = Vector3.Lerp(transform.position, targetPosition, .1f);
    }

    private void InitTargets()
    {
        List<int> taken = new List<int>();
        int count = 1;
        foreach (Transform spawn in spawns)
        {
            // On each foreach pass fewer indexes are taken than there are spawns, so GetNextIndex
            // always finds a free one.
            int index = GetNextIndex(taken);
            GameObject target = Instantiate(targetPrefab, spawns[index].position, spawns[index].rotation);
            // The new target sits at the chosen spawn's position and rotation but is parented to
            // the spawn of the current pass.
            target.transform.parent = spawn.transform;
            if (count >= targetCount)
            {
                return;
            } else
            {
                count++;
            }
        }
    }

    private int GetNextIndex(List<int> taken)
    {
        int index = UnityEngine.Random.Range(0, spawns.Count);
        if (taken.IndexOf(index) != -1)
        {
            while (taken.IndexOf(index) != -1)
            {
                index = UnityEngine.Random.Range(0, spawns.Count);
            }
        }
        taken.Add(index);
        return index;
    }
}
