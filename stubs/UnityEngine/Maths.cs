// Stand-in for the Unity engine's maths types (not Unity's code), with only the members that are called;
// rotations lean on System.Numerics and follow Unity's conventions (degrees, Euler order z, x, y).
using N = System.Numerics;

namespace UnityEngine {

	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y){ this.x = x; this.y = y; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z){ this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

		public float magnitude { get { return Mathf.Sqrt(x * x + y * y + z * z); } }

		public static Vector3 operator +(Vector3 a, Vector3 b){ return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b){ return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d){ return new Vector3(a.x * d, a.y * d, a.z * d); }

		internal N.Vector3 n { get { return new N.Vector3(x, y, z); } }
		internal static Vector3 of(N.Vector3 v){ return new Vector3(v.X, v.Y, v.Z); }
	}

	public struct Quaternion {
		internal N.Quaternion q;

		public static Quaternion identity { get { return new Quaternion { q = N.Quaternion.Identity }; } }

		public static Quaternion AngleAxis(float angle, Vector3 axis){
			return new Quaternion { q = N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis.n), angle * Mathf.Deg2Rad) };
		}

		// Unity turns about z, then x, then y.
		public static Quaternion Euler(Vector3 euler){
			return AngleAxis(euler.y, Vector3.up) * AngleAxis(euler.x, new Vector3(1, 0, 0)) * AngleAxis(euler.z, Vector3.forward);
		}

		public static Quaternion Inverse(Quaternion r){ return new Quaternion { q = N.Quaternion.Inverse(r.q) }; }

		public Vector3 eulerAngles {
			get {
				Vector3 f = this * Vector3.forward, u = this * Vector3.up, r = this * new Vector3(1, 0, 0);
				return new Vector3(degrees(Mathf.Asin(-Mathf.Clamp(f.y, -1, 1))), degrees(Mathf.Atan2(f.x, f.z)), degrees(Mathf.Atan2(r.y, u.y)));
			}
		}

		private static float degrees(float radians){
			return Mathf.Repeat(radians * Mathf.Rad2Deg, 360);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b){ return new Quaternion { q = a.q * b.q }; }
		public static Vector3 operator *(Quaternion a, Vector3 v){ return Vector3.of(N.Vector3.Transform(v.n, a.q)); }
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b){ this.r = r; this.g = g; this.b = b; a = 1; }

		public static Color green { get { return new Color(0, 1, 0); } }
		public static Color white { get { return new Color(1, 1, 1); } }
	}

	public static class Mathf {
		public const float Deg2Rad = (float)(System.Math.PI / 180);
		public const float Rad2Deg = (float)(180 / System.Math.PI);

		public static float Abs(float f){ return System.Math.Abs(f); }
		public static float Max(float a, float b){ return System.Math.Max(a, b); }
		public static float Sqrt(float f){ return (float)System.Math.Sqrt(f); }
		public static float Sin(float f){ return (float)System.Math.Sin(f); }
		public static float Asin(float f){ return (float)System.Math.Asin(f); }
		public static float Atan2(float y, float x){ return (float)System.Math.Atan2(y, x); }
		public static int RoundToInt(float f){ return (int)System.Math.Round(f); }
		public static float Clamp(float v, float min, float max){ return System.Math.Clamp(v, min, max); }

		// Unity's sign of 0 is 1.
		public static float Sign(float f){ return f >= 0 ? 1 : -1; }

		public static float Lerp(float a, float b, float t){ return a + (b - a) * Clamp(t, 0, 1); }

		/// <summary>
		/// Unity also clamps this result into 0..length; this stub does not.
		/// </summary>
		public static float Repeat(float t, float length){ return t - (float)System.Math.Floor(t / length) * length; }

		public static float DeltaAngle(float current, float target){
			float delta = Repeat(target - current, 360);
			return delta > 180 ? delta - 360 : delta;
		}
	}
}
