// Part of the plain stand-in of the Unity engine (UnityEngine) that runs the game's scripts under Mono:
// Transform, with parent/children and world/local position, rotation and scale.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component {
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		[NonSerialized]
		private Transform parentTransform;
		[NonSerialized]
		private List<Transform> children = new List<Transform>();

		internal Transform() {
		}

		public Transform parent {
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public Transform root {
			get { return parentTransform == null ? this : parentTransform.root; }
		}

		public int childCount {
			get { return children.Count; }
		}

		public Transform GetChild(int index) {
			return children[index];
		}

		internal List<Transform> Children() {
			return new List<Transform>(children);
		}

		public void SetParent(Transform newParent, bool worldPositionStays) {
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			List<GameObject> wasOn = wasActive ? HierarchyObjects(false) : null;
			SetParentQuiet(newParent);
			if (worldPositionStays) {
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
				localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
			}
			if (wasActive && !gameObject.activeInHierarchy) {
				EngineHost.DeactivateObjects(wasOn);
			} else if (!wasActive && gameObject.activeInHierarchy) {
				EngineHost.ActivateObjects(HierarchyObjects(false));
			}
		}

		private static float Divide(float a, float b) {
			return b == 0f ? a : a / b;
		}

		internal void SetParentQuiet(Transform newParent) {
			if (parentTransform != null) {
				parentTransform.children.RemoveAll(t => ReferenceEquals(t, this));
			}
			parentTransform = newParent;
			if (newParent != null) {
				newParent.children.Add(this);
			}
		}

		internal List<GameObject> HierarchyObjects(bool includeInactive) {
			List<GameObject> result = new List<GameObject>();
			Collect(result, includeInactive);
			return result;
		}

		private void Collect(List<GameObject> result, bool includeInactive) {
			if (!includeInactive && !gameObject.activeInHierarchy) {
				return;
			}
			result.Add(gameObject);
			foreach (Transform child in children.ToArray()) {
				child.Collect(result, includeInactive);
			}
		}

		public Transform Find(string path) {
			Transform current = this;
			foreach (string part in path.Split('/')) {
				Transform next = null;
				foreach (Transform child in current.children) {
					if (child.name == part) {
						next = child;
						break;
					}
				}
				if (next == null) {
					return null;
				}
				current = next;
			}
			return current;
		}

		public Transform FindChild(string path) {
			return Find(path);
		}

		public Matrix4x4 localToWorldMatrix {
			get {
				Matrix4x4 local = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return parentTransform == null ? local : parentTransform.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix {
			get { return localToWorldMatrix.inverse; }
		}

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.localToWorldMatrix.MultiplyPoint3x4(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		/// <summary>
		/// The parent's lossyScale and this localScale are multiplied axis by axis, and rotation is
		/// ignored. Unity's lossyScale also takes the rotations into account, so the two differ
		/// when a parent is rotated and scaled unevenly on its axes. SetParent keeps world scale
		/// through this same product.
		/// </summary>
		public Vector3 lossyScale {
			get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
		}

		public Vector3 forward {
			get { return rotation * Vector3.forward; }
		}

		public Vector3 TransformPoint(Vector3 point) {
			return localToWorldMatrix.MultiplyPoint3x4(point);
		}

		public Vector3 InverseTransformPoint(Vector3 point) {
			return worldToLocalMatrix.MultiplyPoint3x4(point);
		}

		public Vector3 TransformDirection(Vector3 direction) {
			return rotation * direction;
		}

		public void Rotate(Vector3 eulerAngles) {
			localRotation = localRotation * Quaternion.Euler(eulerAngles);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) {
			Rotate(new Vector3(xAngle, yAngle, zAngle));
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion delta = Quaternion.AngleAxis(angle, axis);
			position = point + delta * (position - point);
			rotation = delta * rotation;
		}

		public void LookAt(Transform target, Vector3 worldUp) {
			LookAt(target.position, worldUp);
		}

		public void LookAt(Vector3 worldPosition) {
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
			Vector3 direction = worldPosition - position;
			if (direction.sqrMagnitude > 0f) {
				rotation = Quaternion.LookRotation(direction, worldUp);
			}
		}
	}
}
