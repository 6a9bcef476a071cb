// Stand-in for the Unity engine (UnityEngine): the engine's components, kept as plain state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Sprite : Object { }

	public class AudioClip : Object { }

	public class Renderer : Component
	{
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder;

		// A text is as wide as its characters at the object's scale; anything else is one unit.
		public Bounds bounds
		{
			get
			{
				Vector3 scale = transform.localScale;
				TextMesh text = go.components.Find(c => c is TextMesh) as TextMesh;
				float width = text == null ? scale.x : (text.text ?? "").Length * 5f * scale.x;
				return new Bounds(transform.position, new Vector3(Math.Abs(width), Math.Abs(scale.y), 0));
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public TextAnchor anchor;
	}

	public class Animator : Behaviour
	{
		public string state = "";
		public void Play(string stateName) { state = stateName; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool isPlaying;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class ParticleEmitter : Component
	{
		public Vector3 worldVelocity;
		/// <summary>
		/// Emit does nothing in this stub, unlike Unity, where it spawns particles.
		/// </summary>
		public void Emit(int count) { }
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[0];
		public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public class Collider2D : Behaviour
	{
		public virtual Bounds bounds { get { return new Bounds(transform.position, transform.localScale); } }

		public bool OverlapPoint(Vector2 point)
		{
			Bounds b = bounds;
			return Math.Abs(point.x - b.center.x) <= b.extents.x && Math.Abs(point.y - b.center.y) <= b.extents.y;
		}
	}

	// A box: position + center, size x scale (turned a quarter, its sides swap).
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
		public Vector2 center;

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.localScale;
				float w = Math.Abs(size.x * s.x), h = Math.Abs(size.y * s.y);
				bool turned = Math.Abs(transform.rotationZ % 180 - 90) < 1;
				return new Bounds(transform.position + new Vector3(center.x * s.x, center.y * s.y),
					turned ? new Vector3(h, w, 0) : new Vector3(w, h, 0));
			}
		}
	}

	public class PolygonCollider2D : Collider2D { }

	public class Camera : Behaviour
	{
		static Camera current;
		public float aspect = 16f / 9f;
		public float orthographicSize = 5;

		public static Camera main
		{
			get
			{
				// The first active Camera component found becomes main, whatever its tag or
				// enabled flag; Unity's Camera.main is the first enabled camera tagged MainCamera.
				if (current == null || !current.gameObject.activeInHierarchy)
					current = EngineHost.FindFirst<Camera>();
				return current;
			}
		}

		// Screen units equal world units.
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
		public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
	}
}
