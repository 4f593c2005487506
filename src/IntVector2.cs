/*
 * Integer 2D vector whose components live in a two-int array. A default-constructed value has no
 * array and reads as (0, 0). Every operator, static helper and static property returns a newly
 * constructed vector. Float conversions floor each component.
 */
using UnityEngine;

/// <summary>
/// Similar to Vector2, but using int instead.
/// Useful for things like indices.
/// </summary>
public struct IntVector2 {
	#region Public members
	// Values holder; a default-initialised vector has none and reads as (0, 0)
	private int[] store;
	/// <summary>
	/// The fallback array is not stored, so a default vector allocates on each read but never
	/// throws.
	/// </summary>
	private int[] values { get { return store ?? new int[2]; } }

	// Contructor
	public IntVector2 (int x = 0, int y = 0) {
		// Copies of this struct made by assignment share the array, so setters put in a new
		// array instead of writing into it.
		store = new int[] {x, y};
	}

	// Accessors
	public int this[int key] {
		get { return values[key]; }
		// On a default vector this clones the zero fallback, so setting x to 4 yields (4, 0).
		set { store = (int[])values.Clone(); store[key] = value; }
	}
	public int x {
		get { return values[0]; }
		set { this[0] = value; }
	}
	public int y {
		get { return values[1]; }
		set { this[1] = value; }
	}

	// Distance / magnitudes
	public int magnitude {
		// Floors the Euclidean length: (3, 4) gives 5, and (1, 1) gives 1 because the square root
		// 1.414 is floored.
		get { return Mathf.FloorToInt(Mathf.Sqrt(sqrMagnitude)); }
	}
	public int sqrMagnitude {
		get { return values[0]*values[0] + values[1]*values[1]; }
	}

	// Set values
	public void Set(int x, int y) {
		store = new int[] {x, y};
	}

	// Static methods
	public static int Distance(IntVector2 a, IntVector2 b) { return (a-b).magnitude; }
	public static IntVector2 Max(IntVector2 a, IntVector2 b) { return new IntVector2(Mathf.Max(a.values[0], b.values[0]), Mathf.Max(a.values[1], b.values[1])); }
	public static IntVector2 Min(IntVector2 a, IntVector2 b) { return new IntVector2(Mathf.Min(a.values[0], b.values[0]), Mathf.Min(a.values[1], b.values[1])); }
	public static IntVector2 Scale(IntVector2 a, IntVector2 b) { return new IntVector2(a.values[0] * b.values[0], a.values[1] * b.values[1]); }
	/// <summary>
	/// Integer division truncates toward zero: (7, -7) divided by (2, 2) gives (3, -3). A zero
	/// component in b throws DivideByZeroException.
	/// </summary>
	public static IntVector2 Divide(IntVector2 a, IntVector2 b) { return new IntVector2(a.values[0] / b.values[0], a.values[1] / b.values[1]); }

	public override string ToString() { return string.Format("({0:D}, {1:D})", values[0], values[1]); }
	/// <summary>
	/// Compares components, so a default vector equals zero.
	/// </summary>
	public override bool Equals(object o) { return o is IntVector2 ? this == (IntVector2)o : false; }
	/// <summary>
	/// Combines the two components with XOR: (3, 5) hashes to 6.
	/// </summary>
	public override int GetHashCode() { return values[0] ^ values[1]; }
	#endregion



	#region Static properties
	public static IntVector2 one { get { return new IntVector2(1, 1); } }
	public static IntVector2 zero { get { return new IntVector2(0, 0); } }
	public static IntVector2 right { get { return new IntVector2(1, 0); } }
	public static IntVector2 up { get { return new IntVector2(0, 1); } }
	public static IntVector2 left { get { return new IntVector2(-1, 0); } }
	public static IntVector2 down { get { return new IntVector2(0, -1); } }
	#endregion



	#region Operators
	// Equality
	public static bool operator ==(IntVector2 a, IntVector2 b) { return a.values[0] == b.values[0] && a.values[1] == b.values[1]; }
	public static bool operator !=(IntVector2 a, IntVector2 b) { return a.values[0] != b.values[0] || a.values[1] != b.values[1]; }

	// Arithmetic
	public static IntVector2 operator -(IntVector2 a, IntVector2 b) { return new IntVector2(a.values[0] - b.values[0], a.values[1] - b.values[1]); }
	public static IntVector2 operator +(IntVector2 a, IntVector2 b) { return new IntVector2(a.values[0] + b.values[0], a.values[1] + b.values[1]); }
	public static IntVector2 operator *(IntVector2 a, int n) { return new IntVector2(a.values[0] * n, a.values[1] * n); }
	public static IntVector2 operator *(int n, IntVector2 a) { return new IntVector2(a.values[0] * n, a.values[1] * n); }
	/// <summary>
	/// Truncates toward zero like Divide, so (-3, 3) / 2 gives (-1, 1).
	/// </summary>
	public static IntVector2 operator /(IntVector2 a, int n) { return new IntVector2(a.values[0] / n, a.values[1] / n); }

	// Conversions
	public static explicit operator IntVector2(Vector2 v) { return new IntVector2(Mathf.FloorToInt(v.x), Mathf.FloorToInt(v.y)); }
	/// <summary>
	/// z is discarded; only x and y are floored.
	/// </summary>
	public static explicit operator IntVector2(Vector3 v) { return new IntVector2(Mathf.FloorToInt(v.x), Mathf.FloorToInt(v.y)); }
	public static explicit operator Vector2(IntVector2 v) { return new Vector2(v.values[0], v.values[1]); }
	public static explicit operator Vector3(IntVector2 v) { return new Vector3(v.values[0], v.values[1], 0); }
	#endregion
}
