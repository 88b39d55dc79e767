// Stand-in for the RCC asset's RCCAIWaypointsContainer: the AI cars' waypoint list.
using System.Collections.Generic;
using UnityEngine;

public class RCCAIWaypointsContainer : MonoBehaviour
{
    public List<Transform> waypoints = new List<Transform>();
}
