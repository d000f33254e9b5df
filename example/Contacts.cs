using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The physics engine's part that the stand-in leaves out: when the player's car ("Car") starts or
/// stops overlapping a box collider, the triggers get OnTriggerEnter/Exit and solid boxes a
/// collision on both sides. Boxes are compared by their axis-aligned bounds.
/// </summary>
public static class Contacts
{
	static readonly HashSet<BoxCollider> touching = new HashSet<BoxCollider>();

	public static void Reset() { touching.Clear(); }

	static bool Overlap(BoxCollider a, BoxCollider b)
	{
		Vector3 pa = a.transform.position + a.center, pb = b.transform.position + b.center;
		Vector3 s = (a.size + b.size) * 0.5f;
		return Mathf.Abs(pa.x - pb.x) < s.x && Mathf.Abs(pa.y - pb.y) < s.y && Mathf.Abs(pa.z - pb.z) < s.z;
	}

	public static void Check()
	{
		GameObject car = GameObject.Find("Car");
		BoxCollider carBox = car != null ? car.GetComponent<BoxCollider>() : null;
		BoxCollider[] boxes = Object.FindObjectsOfType<BoxCollider>().Where(b => b != carBox).ToArray();
		foreach (BoxCollider b in touching.ToList())
			if (!b || carBox == null || !Overlap(carBox, b)) { touching.Remove(b); if (b && carBox != null) Send(car, carBox, b, "Exit"); }
		if (carBox == null) return;
		foreach (BoxCollider b in boxes)
			if (!touching.Contains(b) && Overlap(carBox, b)) { touching.Add(b); Send(car, carBox, b, "Enter"); }
	}

	static void Send(GameObject car, BoxCollider carBox, BoxCollider other, string phase)
	{
		if (other.isTrigger) { other.gameObject.SendMessage("OnTrigger" + phase, carBox); return; }
		Rigidbody body = car.GetComponent<Rigidbody>();
		Vector3 velocity = body != null ? body.velocity : Vector3.zero;
		other.gameObject.SendMessage("OnCollision" + phase, Hit(other, carBox, velocity));
		car.SendMessage("OnCollision" + phase, Hit(carBox, other, velocity));
	}

	static Collision Hit(Collider self, Collider other, Vector3 velocity)
	{
		Vector3 normal = (self.transform.position - other.transform.position).normalized;
		return new Collision
		{
			collider = other, relativeVelocity = velocity,
			contacts = new[] { new ContactPoint { thisCollider = self, otherCollider = other, normal = normal, point = other.transform.position } },
		};
	}
}
