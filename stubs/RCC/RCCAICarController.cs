// Stand-in for the RCC asset's RCCAICarController: full gas, steers toward the current waypoint.
using System;
using UnityEngine;

public class RCCAICarController : MonoBehaviour
{
    public int currentWaypoint;

    const float passRadius = 20f;
    RCCCarControllerV2 car;
    RCCAIWaypointsContainer container;

    void Awake()
    {
        car = GetComponent<RCCCarControllerV2>();
        car.aiDriven = true;
        container = FindObjectOfType<RCCAIWaypointsContainer>();
    }

    void FixedUpdate()
    {
        if (!container || container.waypoints.Count == 0)
            return;
        Vector3 to = container.waypoints[currentWaypoint % container.waypoints.Count].position - transform.position;
        to.y = 0;
        if (to.magnitude < passRadius)
            currentWaypoint = (currentWaypoint + 1) % container.waypoints.Count;
        Vector3 local = Quaternion.Inverse(transform.rotation) * to;
        car.steerInput = Mathf.Clamp((float)(Math.Atan2(local.x, local.z) * 180 / Math.PI) / 45f, -1f, 1f);
        car.gasInput = 1f;
        car.brakeInput = 0f;
    }
}
