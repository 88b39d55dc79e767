/*
 * Lets the user spin a car model around its vertical axis by dragging horizontally, and then lets
 * it coast. During a drag, each pointer delta rotates the car directly. On release, the last delta
 * becomes a spin speed that Update adds each frame while decaying it toward zero.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragRotateCarScript : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
	public Vector3 startRot;
	public Vector2 startDragPos;

	float draggingRot;

	bool isStopDrag = true;

	public GameObject carGroup;

	float maxDegree = 45;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	    if(isStopDrag && draggingRot != 0){
			carGroup.transform.localEulerAngles += Vector3.up * draggingRot;
			
			// Decay is one degree per frame lost each second, and it stops exactly at zero without
			// overshooting.
			if (draggingRot > 0) {
				draggingRot -= Time.deltaTime;
				if(draggingRot < 0){
					draggingRot = 0;
				}
			} else if (draggingRot < 0) {
				draggingRot += Time.deltaTime;
				if(draggingRot > 0){
					draggingRot = 0;
				}
			}
		}
	}

	public void OnBeginDrag (PointerEventData eventData)
	{
		startRot = carGroup.transform.localEulerAngles;
		startDragPos = eventData.position;
		draggingRot = 0;
		isStopDrag = false;
	}

	public void OnDrag (PointerEventData eventData)
	{
		// Example: delta.x 400 gives -100, which is halved to -50 and then to -25, now inside the
		// 45-degree limit.
		draggingRot = eventData.delta.x * -0.25f;
		
		while (draggingRot >= maxDegree || draggingRot <= -maxDegree) {
			draggingRot /= 2.0f;
		}
			
		carGroup.transform.localEulerAngles += Vector3.up * draggingRot;
	}

	public void OnEndDrag (PointerEventData eventData)
	{
		// Release speed is clamped to plus or minus 2 degrees per frame.
		draggingRot = eventData.delta.x * -1;
		if (draggingRot > 2) {
			draggingRot = 2;
		}
		if (draggingRot < -2) {
			draggingRot = -2;
		}

		isStopDrag = true;
	}
}
