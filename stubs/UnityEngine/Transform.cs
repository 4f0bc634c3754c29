// Stand-in for the Unity engine: Transform and RectTransform, a real parent/child hierarchy with local and world values; RectTransformUtility.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World,
		Self
	}

	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		List<Transform> children = new List<Transform>();
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		internal List<Transform> ChildList
		{
			get { return children; }
		}

		internal override void ResetClone()
		{
			base.ResetClone();
			parentTransform = null;
			children = new List<Transform>();
		}

		// Takes the place of the transform it replaces (a RectTransform added to a plain GameObject).
		internal void TakeOver(Transform old)
		{
			localPos = old.localPos;
			localRot = old.localRot;
			localScl = old.localScl;
			parentTransform = old.parentTransform;
			if ((object)parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(old)] = this;
			children = old.children;
			foreach (Transform c in children) c.parentTransform = this;
			old.children = new List<Transform>();
			old.parentTransform = null;
		}

		internal void AttachTo(Transform parent)
		{
			parentTransform = parent;
			parent.children.Add(this);
		}

		internal void Detach()
		{
			if ((object)parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = null;
		}

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if ((object)p == parentTransform) return;
			for (Transform t = p; (object)t != null; t = t.parentTransform)
				if (t == (object)this) throw new InvalidOperationException("A transform can't be its own ancestor.");
			bool wasActive = gameObject.activeInHierarchy;
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			Detach();
			if ((object)p != null) AttachTo(p);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = (object)p == null ? Vector3.one : p.lossyScale;
				localScl = new Vector3(ps.x == 0f ? scale.x : scale.x / ps.x, ps.y == 0f ? scale.y : scale.y / ps.y, ps.z == 0f ? scale.z : scale.z / ps.z);
			}
			bool nowActive = gameObject.activeInHierarchy;
			if (wasActive && !nowActive) StandInLoop.Deactivated(gameObject);
			else if (!wasActive && nowActive) StandInLoop.Activated(gameObject);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while ((object)t.parentTransform != null) t = t.parentTransform;
				return t;
			}
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
			return children[index];
		}

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.children)
				{
					if (c.gameObject.name == part)
					{
						found = c;
						break;
					}
				}
				if ((object)found == null) return null;
				t = found;
			}
			return t;
		}

		public int GetSiblingIndex()
		{
			return (object)parentTransform == null ? 0 : parentTransform.children.IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			if ((object)parentTransform == null) return;
			List<Transform> list = parentTransform.children;
			list.Remove(this);
			list.Insert(Mathf.Clamp(index, 0, list.Count), this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		public Vector3 localPosition
		{
			get { return localPos; }
			set { localPos = value; }
		}

		public Quaternion localRotation
		{
			get { return localRot; }
			set { localRot = value; }
		}

		public Vector3 localScale
		{
			get { return localScl; }
			set { localScl = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return localRot.eulerAngles; }
			set { localRot = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return (object)parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPos = (object)parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = (object)parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return (object)parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localPos + localRot * Vector3.Scale(localScl, p);
			return (object)parentTransform == null ? v : parentTransform.TransformPoint(v);
		}

		public Vector3 TransformPoint(float x, float y, float z)
		{
			return TransformPoint(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = (object)parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
			v = Quaternion.Inverse(localRot) * (v - localPos);
			return new Vector3(localScl.x == 0f ? 0f : v.x / localScl.x, localScl.y == 0f ? 0f : v.y / localScl.y, localScl.z == 0f ? 0f : v.z / localScl.z);
		}

		public Vector3 TransformDirection(Vector3 d)
		{
			return rotation * d;
		}

		public Vector3 InverseTransformDirection(Vector3 d)
		{
			return Quaternion.Inverse(rotation) * d;
		}

		public void Translate(Vector3 translation)
		{
			Translate(translation, Space.Self);
		}

		public void Translate(Vector3 translation, Space relativeTo)
		{
			if (relativeTo == Space.World) position += translation;
			else position += TransformDirection(translation);
		}

		public void Translate(float x, float y, float z)
		{
			Translate(new Vector3(x, y, z), Space.Self);
		}

		public void Rotate(Vector3 axis, float angle)
		{
			Rotate(axis, angle, Space.Self);
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			if (relativeTo == Space.Self) localRot = localRot * q;
			else rotation = q * rotation;
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, worldUp);
		}
	}

	public sealed class RectTransform : Transform
	{
		/// <summary>
		/// This enum declares no members here, while Unity names Horizontal (0) and Vertical (1).
		/// SetSizeWithCurrentAnchors uses the value as an index into its vectors, so callers must
		/// cast 0 or 1.
		/// </summary>
		public enum Axis
		{
		}

		public enum Edge
		{
			Left,
			Right,
			Top,
			Bottom
		}

		/// <summary>
		/// Setting the anchors or the pivot, or resizing the parent, keeps localPosition here and
		/// lets anchoredPosition shift. Unity keeps anchoredPosition and moves the local position
		/// instead.
		/// </summary>
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

		public Vector2 anchoredPosition
		{
			get { return AnchorReference(); }
			set
			{
				Vector2 a = value - AnchorReference();
				localPosition = new Vector3(localPosition.x + a.x, localPosition.y + a.y, localPosition.z);
			}
		}

		public Vector3 anchoredPosition3D
		{
			get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
			set { anchoredPosition = new Vector2(value.x, value.y); localPosition = new Vector3(localPosition.x, localPosition.y, value.z); }
		}

		// The anchored position is the pivot's offset from the anchor reference point inside the parent's rect.
		Vector2 AnchorReference()
		{
			Vector2 lp = new Vector2(localPosition.x, localPosition.y);
			RectTransform p = parent as RectTransform;
			if ((object)p == null) return lp;
			Rect pr = p.rect;
			Vector2 refPoint = new Vector2(
				pr.x + Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x) * pr.width,
				pr.y + Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y) * pr.height);
			return lp - refPoint;
		}

		Vector2 ParentSize()
		{
			RectTransform p = parent as RectTransform;
			if ((object)p == null) return Vector2.zero;
			Rect r = p.rect;
			return new Vector2(r.width, r.height);
		}

		public Rect rect
		{
			get
			{
				Vector2 ps = ParentSize();
				Vector2 size = sizeDelta + Vector2.Scale(anchorMax - anchorMin, ps);
				return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			Vector2 ps = ParentSize();
			Vector2 sd = sizeDelta;
			int i = (int)axis;
			sd[i] = size - ps[i] * (anchorMax[i] - anchorMin[i]);
			sizeDelta = sd;
		}

		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
			bool end = edge == Edge.Top || edge == Edge.Right;
			float anchor = end ? 1f : 0f;
			Vector2 min = anchorMin, max = anchorMax, sd = sizeDelta, ap = anchoredPosition;
			min[axis] = anchor;
			max[axis] = anchor;
			anchorMin = min;
			anchorMax = max;
			sd[axis] = size;
			sizeDelta = sd;
			ap[axis] = end ? -inset - size * (1f - pivot[axis]) : inset + size * pivot[axis];
			anchoredPosition = ap;
		}

		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			GetLocalCorners(fourCornersArray);
			for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
		}
	}

	public static class RectTransformUtility
	{
		// The screen point's ray (along z from the screen itself when there is no camera, as for an overlay canvas) meets the rect's plane.
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector3.zero;
			Vector3 origin = new Vector3(screenPoint.x, screenPoint.y, -100f), dir = Vector3.forward;
			if (cam != null)
			{
				origin = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, cam.nearClipPlane));
				dir = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, cam.farClipPlane)) - origin;
			}
			Vector3 normal = rect.rotation * Vector3.back;
			float d = Vector3.Dot(normal, dir);
			if (d == 0f) return false;
			float t = Vector3.Dot(normal, rect.position - origin) / d;
			if (t < 0f) return false;
			worldPoint = origin + dir * t;
			return true;
		}
	}

	public class UnityException : Exception
	{
		public UnityException()
		{
		}

		public UnityException(string message) : base(message)
		{
		}
	}
}
