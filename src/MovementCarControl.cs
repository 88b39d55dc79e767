/*
 * Drives a car on the host from button states set remotely. SetAction turns action words from
 * clients into DOWN or UP flags. Each frame, Update reads the flags into axis values and eases the
 * car controller's gas, brake and steering toward them. Start fetches the RCCCarControllerV2 and
 * CarScript on the same object.
 */
using UnityEngine;

public enum ActionBUTTON
{
	UP = 0, DOWN = 1
}

public class MovementCarControl : MonoBehaviour
{
	RCCCarControllerV2 car;
	CarScript carScript;


	public ActionBUTTON bt_act_Acc;
	public ActionBUTTON bt_act_Break;
	public ActionBUTTON bt_act_Left;
	public ActionBUTTON bt_act_Right;

	float axis_vertical;
	float axis_horizontal;


	void Start ()
	{
		car = GetComponent<RCCCarControllerV2> ();
		carScript = GetComponent<CarScript> ();
	}

	/// <summary>
	/// Accelerate wins over brake when both are down, and left wins over right; with neither down
	/// an axis goes to 0. Gas uses only the positive part of the vertical axis, and brake uses the
	/// negated negative part. Each frame an input moves deltaTime*10 of the way to its target
	/// (deltaTime*20 for steering). At 60 fps, for example, gas rises from 0 by about 0.17 in the
	/// first frame. While a gear change is under way, gas eases toward 0.
	/// </summary>
	void Update ()
	{
		if (bt_act_Acc == ActionBUTTON.DOWN) {
			axis_vertical = 1f;
			carScript.isForward = true;
		} else if (bt_act_Break == ActionBUTTON.DOWN) {
			axis_vertical = -1f;
			carScript.isForward = false;
		} else {
			axis_vertical = 0;
		}

		if (bt_act_Left == ActionBUTTON.DOWN) {
			axis_horizontal = -1f;
		} else if (bt_act_Right == ActionBUTTON.DOWN) {
			axis_horizontal = 1;
		} else {
			axis_horizontal = 0;
		}


		//------------Traction----------//------------Throttle


		if (!car.changingGear)
			car.gasInput = Mathf.Lerp (car.gasInput, Mathf.Clamp01 (axis_vertical), Time.deltaTime * 10f);
		else
			car.gasInput = Mathf.Lerp (car.gasInput, 0f, Time.deltaTime * 10f);


		//-----------Brake-----------//------------Reverse

		car.brakeInput = Mathf.Lerp (car.brakeInput, -Mathf.Clamp (axis_vertical, -1f, 0f), Time.deltaTime * 10f);


		//------------Steering----------//-------------Counter-Steering

		if (Mathf.Abs (axis_horizontal) > 0.05f)
			car.steerInput = Mathf.Lerp (car.steerInput, axis_horizontal, Time.deltaTime * 20f);
		else
			car.steerInput = Mathf.Lerp (car.steerInput, axis_horizontal, Time.deltaTime * 20f);


		//------------Apply Steering----------//---------------To Wheels
		car.ApplySteering (car.FrontLeftWheelCollider);
		// Both front wheels get the same eased steer value each frame.
		car.ApplySteering (car.FrontRightWheelCollider);

	}
	/// <summary>
	/// Unknown words are ignored. "skill" uses the car's item only when Start found a CarScript.
	/// </summary>
	public void SetAction (string _action)
	{
		print ("SetAction: " + _action);
		switch (_action) {
		case "acc":
			bt_act_Acc = ActionBUTTON.DOWN;
			break;
		case "no_acc":
			bt_act_Acc = ActionBUTTON.UP;
			break;
		case "break":
			bt_act_Break = ActionBUTTON.DOWN;
			break;
		case "no_break":
			bt_act_Break = ActionBUTTON.UP;
			break;
		case "left":
			bt_act_Left = ActionBUTTON.DOWN;
			break;
		case "no_left":
			bt_act_Left = ActionBUTTON.UP;
			break;
		case "right":
			bt_act_Right = ActionBUTTON.DOWN;
			break;
		case "no_right":
			bt_act_Right = ActionBUTTON.UP;
			break;
		case "skill":
			if (carScript != null) {
				carScript.UseItem();
			}
			break;
		default :
			break;

		}
	}
}
