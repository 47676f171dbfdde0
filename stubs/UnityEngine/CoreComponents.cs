// Stand-in for UnityEngine (engine core): Camera (orthographic maths), 2D box colliders and point queries, Canvas, CanvasGroup. No renderer.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture;
        private bool aspectSet;
        private float aspectValue;

        /// <summary>
        /// If no enabled camera is tagged MainCamera, this stub falls back to the first enabled
        /// camera it meets. Unity returns null in that case.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (GameObject go in Engine.gameObjects.ToArray())
                {
                    if (!go.IsLive || !go.activeInHierarchy)
                    {
                        continue;
                    }
                    foreach (Component c in go.components)
                    {
                        if (c is Camera cam && !cam.destroyed && cam.enabled)
                        {
                            if (go.tag == "MainCamera")
                            {
                                return cam;
                            }
                            if (first == null)
                            {
                                first = cam;
                            }
                        }
                    }
                }
                return first;
            }
        }

        public int pixelWidth
        {
            get { return (int)(rect.width * Screen.width); }
        }

        public int pixelHeight
        {
            get { return (int)(rect.height * Screen.height); }
        }

        public float aspect
        {
            get { return aspectSet ? aspectValue : (rect.width * Screen.width) / (rect.height * Screen.height); }
            set
            {
                aspectSet = true;
                aspectValue = value;
            }
        }

        /// <summary>
        /// Nothing is drawn here, unlike Unity's Render, which renders the camera's view.
        /// </summary>
        public void Render()
        {
        }

        /// <summary>
        /// The projection maths is always orthographic. Unity uses a perspective projection for a
        /// perspective camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float px = rect.x * Screen.width;
            float py = rect.y * Screen.height;
            float pw = rect.width * Screen.width;
            float ph = rect.height * Screen.height;
            float nx = (position.x - px) / pw * 2f - 1f;
            float ny = (position.y - py) / ph * 2f - 1f;
            Vector3 c = transform.position;
            return new Vector3(c.x + nx * orthographicSize * aspect, c.y + ny * orthographicSize, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float nx = (position.x - c.x) / (orthographicSize * aspect);
            float ny = (position.y - c.y) / orthographicSize;
            float sx = rect.x * Screen.width + (nx + 1f) * 0.5f * rect.width * Screen.width;
            float sy = rect.y * Screen.height + (ny + 1f) * 0.5f * rect.height * Screen.height;
            return new Vector3(sx, sy, position.z - c.z);
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset = Vector2.zero;

        public virtual Bounds bounds
        {
            get
            {
                Vector3 p = transform.position;
                return new Bounds(new Vector3(p.x + offset.x, p.y + offset.y, p.z), Vector3.zero);
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            Vector3 min = b.min;
            Vector3 max = b.max;
            return point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        // World bounds: position + offset and size scaled by the lossy scale; rotation is ignored.
        public override Bounds bounds
        {
            get
            {
                Vector3 p = transform.position;
                Vector3 s = transform.LossyScale();
                float sx = System.Math.Abs(s.x);
                float sy = System.Math.Abs(s.y);
                return new Bounds(new Vector3(p.x + offset.x * s.x, p.y + offset.y * s.y, p.z), new Vector3(size.x * sx, size.y * sy, 0f));
            }
        }
    }

    public class Physics2D
    {
        public static Collider2D OverlapPoint(Vector2 point)
        {
            Collider2D[] all = OverlapPointAll(point);
            return all.Length > 0 ? all[0] : null;
        }

        // Enabled colliders on active scene objects whose bounds contain the point, lowest z first.
        public static Collider2D[] OverlapPointAll(Vector2 point)
        {
            List<Collider2D> hits = new List<Collider2D>();
            foreach (GameObject go in Engine.gameObjects.ToArray())
            {
                if (!go.IsLive || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    if (c is Collider2D col && !col.destroyed && col.enabled && col.OverlapPoint(point))
                    {
                        hits.Add(col);
                    }
                }
            }
            List<Collider2D> sorted = new List<Collider2D>(hits);
            sorted.Sort((a, b) =>
            {
                int byZ = a.transform.position.z.CompareTo(b.transform.position.z);
                return byZ != 0 ? byZ : hits.IndexOf(a).CompareTo(hits.IndexOf(b));
            });
            return sorted.ToArray();
        }
    }

    public sealed class Canvas : Behaviour
    {
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
