// Stand-in of the third-party vehicle physics package (not a physics engine): a car controller
// that reads its input every frame and a drivetrain that moves the body along its heading, with an
// automatic gearbox in the forward gears and wheels that roll and slide.
using System;
using UnityEngine;

public enum controllerType { AxisInput, MobileInput }

public class CarDynamics : MonoBehaviour
{
	public controllerType controller;
	public float airDensity = 1.2f;
}

/// <summary>Calls GetInput every frame and applies it: pedals, steering and the target gear.</summary>
public abstract class CarController : MonoBehaviour
{
	protected Drivetrain drivetrain;
	public float throttle, brake, steering, handbrake;
	public bool brakeKey, accelKey;

	void Start()
	{
		drivetrain = GetComponent<Drivetrain>();
	}

	void Update()
	{
		float throttleInput, brakeInput, steerInput, handbrakeInput, clutchInput;
		bool startEngineInput;
		int targetGear;
		GetInput(out throttleInput, out brakeInput, out steerInput, out handbrakeInput, out clutchInput, out startEngineInput, out targetGear);
		throttle = throttleInput; brake = brakeInput; steering = steerInput; handbrake = handbrakeInput;
		brakeKey = brake > 0; accelKey = throttle > 0;
		drivetrain.gear = Mathf.Clamp(targetGear, 0, drivetrain.gearCount - 1);
	}

	protected abstract void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput, out float clutchInput, out bool startEngineInput, out int targetGear);
}

/// <summary>Throttle from the Vertical axis (brake when negative), steering from Horizontal.</summary>
public class AxisCarController : CarController
{
	protected override void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput, out float clutchInput, out bool startEngineInput, out int targetGear)
	{
		float v = Input.GetAxis("Vertical");
		throttleInput = Mathf.Max(v, 0); brakeInput = Mathf.Max(-v, 0);
		steerInput = Input.GetAxis("Horizontal");
		handbrakeInput = clutchInput = 0; startEngineInput = false;
		targetGear = drivetrain.gear < 2 && throttleInput > 0 ? 2 : drivetrain.gear;
	}
}

/// <summary>
/// Gear 0 is reverse, 1 neutral, 2 and up forward. Each forward gear covers its share of the top
/// speed; it shifts up past shiftUpRPM and down when rpm falls low.
/// </summary>
public class Drivetrain : MonoBehaviour
{
	public int gear = 1, gearCount = 7;
	public float rpm = 800, minRPM = 800, maxRPM = 6000, shiftUpRPM = 3600;
	public float throttle, torque, maxTorque = 200, velo;
	public float acceleration = 4, brakeDeceleration = 12, maxSpeed = 14, steerDegreesPerSecond = 70;
	CarController input;
	Axles axles;

	void Start()
	{
		input = GetComponent<CarController>();
		axles = GetComponent<Axles>();
	}

	void FixedUpdate()
	{
		Rigidbody body = rigidbody;
		float dt = Time.deltaTime;
		throttle = input.throttle;
		float speed = Vector3.Dot(body.velocity, transform.forward);
		float direction = gear == 0 ? -1 : gear >= 2 ? 1 : 0;
		speed += direction * throttle * acceleration * dt;
		float braking = (input.brake + input.handbrake) * brakeDeceleration * dt;
		speed = Math.Abs(speed) <= braking ? 0 : speed - Math.Sign(speed) * braking;
		speed = Mathf.Clamp(speed, -maxSpeed * 0.5f, maxSpeed);
		// Steering turns the heading more the faster the car rolls, up to 3 m/s.
		float turnRate = input.steering * steerDegreesPerSecond * Mathf.Clamp(speed / 3f, -1, 1);
		transform.rotation = Quaternion.AngleAxis(turnRate * dt, Vector3.up) * transform.rotation;
		body.velocity = transform.forward * speed;
		velo = Math.Abs(speed);
		// In a forward gear rpm follows the speed within that gear's share of the top speed.
		if (gear >= 2)
		{
			rpm = Mathf.Clamp(minRPM + (maxRPM - minRPM) * velo / (maxSpeed * (gear - 1) / (gearCount - 2)), minRPM, maxRPM);
			if (rpm > shiftUpRPM && gear < gearCount - 1) gear++;
			else if (rpm < minRPM * 2 && gear > 2) gear--;
		}
		else rpm = Mathf.Lerp(rpm, minRPM + (maxRPM - minRPM) * Mathf.Max(throttle, velo / maxSpeed), dt * 4);
		torque = throttle * maxTorque;
		Roll(speed, Math.Abs(speed * turnRate * Mathf.Deg2Rad));
	}

	// A wheel rolls at the ground's speed. The brake holds it back to half of that at full pedal and
	// the handbrake locks the rear ones: the tire slides the difference. Steered hard at speed, the
	// tires also slide sideways by the pull beyond their grip (the brakes' deceleration).
	void Roll(float speed, float sidePull)
	{
		if (axles == null) return;
		float side = Mathf.Max(0, sidePull - brakeDeceleration);
		foreach (Wheel w in axles.allWheels)
		{
			bool rear = w == axles.rearAxle.leftWheel || w == axles.rearAxle.rightWheel;
			float held = Mathf.Clamp01(input.brake * 0.5f + (rear ? input.handbrake : 0));
			w.wheelTireVelo = speed * (1 - held);
			w.slipVelo = Math.Abs(speed) * held + side;
		}
	}
}

[Serializable]
public class Axle
{
	public Wheel leftWheel, rightWheel;
	public Wheel[] wheels { get { return new[] { leftWheel, rightWheel }; } }
}

public class Axles : MonoBehaviour
{
	public Axle frontAxle = new Axle(), rearAxle = new Axle();
	public Wheel[] allWheels { get { return new[] { frontAxle.leftWheel, frontAxle.rightWheel, rearAxle.leftWheel, rearAxle.rightWheel }; } }
}

public class Wheel : MonoBehaviour
{
	public bool onGroundDown = true;
	public float slipVelo, wheelTireVelo;
}
