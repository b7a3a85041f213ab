// Stand-in for the Unity engine's physics (not Unity's code): a rigid body of unit mass and inertia that integrates its
// velocities, slowed by the brakes of the wheel colliders under it. It finds no collisions: the host delivers them.
using System.Linq;

namespace UnityEngine {

	public enum ForceMode { Force, Acceleration }

	public class Rigidbody : Component {
		public Vector3 velocity;
		public Vector3 angularVelocity;
		// Unity's default bound on the turning speed, in radians a second.
		public float maxAngularVelocity = 7;

		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force){
			velocity = velocity + transform.rotation * force * Time.deltaTime;
		}

		public void AddRelativeTorque(float x, float y, float z){
			angularVelocity = angularVelocity + transform.rotation * new Vector3(x, y, z) * Time.deltaTime;
		}

		// A wheel of unit radius turns its brake torque into as much deceleration.
		internal void step(float dt){
			float brake = Engine.live(gameObject).OfType<WheelCollider>().Sum(w => w.brakeTorque) * dt;
			float speed = velocity.magnitude;
			if (brake > 0 && speed > 0){
				velocity = velocity * (Mathf.Max(0, speed - brake) / speed);
			}
			float turn = angularVelocity.magnitude;
			if (turn > maxAngularVelocity){
				angularVelocity = angularVelocity * (maxAngularVelocity / turn);
				turn = maxAngularVelocity;
			}
			if (turn > 0){
				transform.rotation = Quaternion.AngleAxis(turn * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
			}
			transform.position = transform.position + velocity * dt;
		}
	}

	public class Collider : Component {}

	public class WheelCollider : Collider {
		public float brakeTorque;
		public float steerAngle;
	}

	public struct ContactPoint {
		public Collider thisCollider;
	}

	public class Collision {
		public GameObject gameObject;
		public ContactPoint[] contacts;
	}

	public static class LayerMask {
		// The project's layers: Unity's built-in ones and the game's own.
		public static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "cars" };

		public static int NameToLayer(string layerName){
			return System.Array.IndexOf(names, layerName);
		}
	}
}
