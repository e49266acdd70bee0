// Stand-in for UnityEngine.Transform, RectTransform and Space (Unity engine), written for this project.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal Transform par;
		internal readonly List<Transform> kids = new List<Transform>();
		internal Vector3 lp;
		internal Quaternion lr = Quaternion.identity;
		internal Vector3 ls = Vector3.one;

		internal void Become(Transform t)
		{
			t.go = go; t.par = par; t.lp = lp; t.lr = lr; t.ls = ls;
			t.kids.AddRange(kids);
			foreach (Transform k in kids) k.par = t;
			if (!(par is null)) par.kids[par.kids.IndexOf(this)] = t;
			go.comps[go.comps.IndexOf(this)] = t;
			go.tr = t;
			destroyed = true;
		}

		public Transform parent { get => par; set => SetParent(value, true); }

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			Vector3 wp = position, wsc = lossyScale;
			Quaternion wr = rotation;
			bool was = go.activeInHierarchy;
			par?.kids.Remove(this);
			par = p;
			p?.kids.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				Vector3 ps = p is null ? Vector3.one : p.lossyScale;
				ls = new Vector3(Div(wsc.x, ps.x), Div(wsc.y, ps.y), Div(wsc.z, ps.z));
			}
			if (was != go.activeInHierarchy) EngineHost.Propagate(go, !was);
		}

		static float Div(float a, float b) => b == 0f ? 0f : a / b;

		public Transform root => par is null ? this : par.root;
		public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				t = t.kids.Find(k => k.go.name == part);
				if (t is null) return null;
			}
			return t;
		}

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 lossyScale => par is null ? ls : Vector3.Scale(par.lossyScale, ls);

		public Vector3 position
		{
			get => par is null ? lp : par.position + par.rotation * Vector3.Scale(par.lossyScale, lp);
			set
			{
				if (par is null) { lp = value; return; }
				Vector3 v = Quaternion.Inverse(par.rotation) * (value - par.position), s = par.lossyScale;
				lp = new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
			}
		}

		public Quaternion rotation
		{
			get => par is null ? lr : par.rotation * lr;
			set => lr = par is null ? value : Quaternion.Inverse(par.rotation) * value;
		}


		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
		{
			if (relativeTo == Space.Self) lr = lr * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}

		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			position += relativeTo == Space.Self ? rotation * translation : translation;
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, Vector3.up);
		}

	}

	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100f, 100f);
		public Vector2 offsetMin;

		/// <summary>
		/// rect here is always centred on the object and sized by sizeDelta alone, and
		/// anchoredPosition3D is just localPosition; in Unity the pivot places rect and need not be
		/// central, stretched anchors add the parent's size, and anchoredPosition3D is measured
		/// from the anchors.
		/// </summary>
		public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);
		public Vector3 anchoredPosition3D { get => lp; set => lp = value; }
	}
}
