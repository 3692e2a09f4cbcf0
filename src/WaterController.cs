/*
 * Makes a water object bob up and down: it starts either at its scene height or 1.1 units above
 * it, chosen at random, and each physics step eases it toward a point 0.3 units up or down.
 */
using System;
using UnityEngine;

public class WaterController : MonoBehaviour
{
    private float floatSpeed = 3.0f;
    private Vector3 initialPosition;
    private bool isGoingUp;

    void Awake()
    {
        // The integer form of Range excludes its upper bound, so this is 0 or 1 with even odds.
        if(UnityEngine.Random.Range(0, 2) == 1)
        {
            var currentWaterPosition = transform.position;
            currentWaterPosition.y += 1.1f;
            transform.position = currentWaterPosition;
        }
        initialPosition = transform.position;
    }

    void FixedUpdate()
    {
        Vector3 targetPosition = new Vector3(transform.position.x, transform.position.y, transform.position.z);

        // Direction turns up once below the start height and down once more than 3 units above it;
        // in between the last direction is kept, so it first drifts down.
        if((initialPosition.y - transform.position.y) > 0)
        {
            isGoingUp = true;
        }
        else if ((initialPosition.y - transform.position.y) < -3.0f)
        {
            isGoingUp = false;
        }

        if (isGoingUp)
        {
            targetPosition.y += 0.3f;
        }
        else
        {
            targetPosition.y -= 0.3f;
        }

        transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * floatSpeed);
    }
}
