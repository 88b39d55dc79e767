// Stand-in for the RCC asset's RCCCarControllerV2: plain kinematics instead of wheel physics.
using System;
using UnityEngine;

public class RCCCarControllerV2 : MonoBehaviour
{
    public class Wheel { public float steerAngle; }

    public float maxspeed = 180f, engineTorque = 1500f, highspeedsteerAngle = 10f, brake = 2000f;
    public float gasInput, brakeInput, steerInput;
    public float speed;
    public bool canControl = true, changingGear, engineRunning = true;
    public Wheel FrontLeftWheelCollider = new Wheel(), FrontRightWheelCollider = new Wheel();
    internal bool aiDriven;

    const float lowSpeedSteerAngle = 40f, wheelBase = 2.5f, drag = 10f;

    // Front wheel angle in degrees: 40 at rest down to highspeedsteerAngle at maxspeed.
    float SteerAngle() => steerInput * Mathf.Lerp(lowSpeedSteerAngle, highspeedsteerAngle, maxspeed > 0 ? speed / maxspeed : 1f);

    public void ApplySteering(Wheel wheel) { wheel.steerAngle = SteerAngle(); }

    public void KillOrStartEngine() { engineRunning = !engineRunning; }

    // Speed in km/h moves toward maxspeed * gas at engineTorque / 50 km/h per second, and down
    // (brake released or off) at 10 + brake * brakeInput / 50 km/h per second.
    void FixedUpdate()
    {
        float dt = Time.fixedDeltaTime;
        bool drive = (canControl || aiDriven) && engineRunning;
        float target = drive && brakeInput < 0.01f ? maxspeed * Mathf.Clamp01(gasInput) : 0f;
        if (speed < target)
            speed = Math.Min(target, speed + engineTorque / 50f * dt);
        else
            speed = Math.Max(target, speed - (drag + (drive ? brake / 50f * brakeInput : 0f)) * dt);
        float v = speed / 3.6f;
        float yaw = v / wheelBase * (float)Math.Tan(SteerAngle() * Math.PI / 180) * dt * (float)(180 / Math.PI);
        transform.rotation = Quaternion.AngleAxis(yaw, Vector3.up) * transform.rotation;
        transform.position += transform.forward * v * dt;
    }
}
