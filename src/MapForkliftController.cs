using UnityEngine;

/// <summary>
/// Drives between its route endpoints, turning round at each end, and repeats.
/// </summary>
public class MapForkliftController : MonoBehaviour
{
    public GameObject start;
    public GameObject end;

    private bool isGoingForward;
    private bool isRotating;

    private void FixedUpdate()
    {
        if (isRotating)
        {
            // Like ForkliftController, the turn is judged on quaternion components: turning back ends
            // once w reaches 0, half a turn from the heading towards end; turning forward ends once y
            // is back to 0.
            if (isGoingForward && transform.rotation.y > 0)
            {
                transform.Rotate(Vector3.down * Time.deltaTime * 100, Space.World);
            } else if (!isGoingForward && transform.rotation.w > 0)
            {
                transform.Rotate(Vector3.up * Time.deltaTime * 100, Space.World);
            } else
            {
                isRotating = false;
            }
        } else
        {
            Vector3 target = isGoingForward ? end.transform.position : start.transform.position;
            if (transform.position == target)
            {
                isGoingForward = !isGoingForward;
                isRotating = true;
            } else
            {
                transform.position = Vector3.MoveTowards(transform.position, target, 0.5F);
            }
        }
    }
}
