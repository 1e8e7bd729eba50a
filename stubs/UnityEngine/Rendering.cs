// Stand-in for the Unity engine: Camera (orthographic viewport maths), Renderer and SpriteRenderer (bounds, visibility).
using System;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2
    }

    /// <summary>An orthographic camera looking along its forward axis; Camera.main is the enabled one tagged "MainCamera".</summary>
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (Component c in Engine.components)
                {
                    if (c is Camera cam && cam.Renders && cam.tag == "MainCamera")
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        public Color backgroundColor { get; set; }

        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        public int cullingMask { get; set; } = -1;

        public float depth { get; set; }

        public float orthographicSize { get; set; } = 5f;

        /// <summary>The viewport on the screen, normalized.</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        internal bool Renders => !destroyed && isEnabled && go.activeInHierarchy;

        private float Aspect => Screen.width * rect.width / (Screen.height * rect.height);

        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            var local = new Vector3((p.x - 0.5f) * 2f * orthographicSize * Aspect, (p.y - 0.5f) * 2f * orthographicSize, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(local.x / (2f * orthographicSize * Aspect) + 0.5f, local.y / (2f * orthographicSize) + 0.5f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            return ViewportToWorldPoint(new Vector3(
                (p.x / Screen.width - rect.x) / rect.width, (p.y / Screen.height - rect.y) / rect.height, p.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3((rect.x + v.x * rect.width) * Screen.width, (rect.y + v.y * rect.height) * Screen.height, v.z);
        }

        /// <summary>Whether the box overlaps what the camera shows (in x and y).</summary>
        internal bool Sees(Bounds b)
        {
            Vector3 min = WorldToViewportPoint(b.min), max = WorldToViewportPoint(b.max);
            return Math.Max(min.x, max.x) >= 0f && Math.Min(min.x, max.x) <= 1f && Math.Max(min.y, max.y) >= 0f && Math.Min(min.y, max.y) <= 1f;
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;

        public Material material { get; set; }

        public string sortingLayerName { get; set; } = "Default";

        public int sortingOrder { get; set; }

        /// <summary>World box of what is drawn; a plain renderer draws nothing, so a point at its position.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        /// <summary>Enabled, on an active object, and inside the view of an enabled camera.</summary>
        public bool isVisible
        {
            get
            {
                if (destroyed || !enabled || !go.activeInHierarchy)
                {
                    return false;
                }
                foreach (Component c in Engine.components)
                {
                    if (c is Camera cam && cam.Renders && cam.Sees(bounds))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        /// <summary>Unity's default import setting.</summary>
        private const float PixelsPerUnit = 100f;

        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;

        /// <summary>The sprite's rect at 100 pixels per unit around its pivot, scaled by the transform.</summary>
        public override Bounds bounds
        {
            get
            {
                if (sprite == null)
                {
                    return base.bounds;
                }
                Vector3 scale = transform.LossyScale;
                var size = new Vector3(sprite.rect.width * scale.x, sprite.rect.height * scale.y, 0f) / PixelsPerUnit;
                var centre = new Vector3((sprite.rect.width / 2 - sprite.pivot.x) * scale.x, (sprite.rect.height / 2 - sprite.pivot.y) * scale.y, 0f) / PixelsPerUnit;
                return new Bounds(transform.position + transform.rotation * centre, new Vector3(Math.Abs(size.x), Math.Abs(size.y), 0f));
            }
        }
    }
}
