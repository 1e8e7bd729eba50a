// Stand-in for the Unity engine: Transform (position/rotation/scale hierarchy; world values from the parent chain).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
            set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT == null ? localRotation : parentT.rotation * localRotation;
            set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        /// <summary>World scale (rotation skew ignored).</summary>
        internal Vector3 LossyScale => parentT == null ? localScale : Vector3.Scale(parentT.LossyScale, localScale);

        /// <summary>Re-parents keeping the world position, rotation and scale, as Unity does.</summary>
        public Transform parent
        {
            get => parentT;
            set
            {
                if (parentT == value)
                {
                    return;
                }
                Vector3 pos = position, scale = LossyScale;
                Quaternion rot = rotation;
                bool wasActive = go.activeInHierarchy;
                parentT?.children.Remove(this);
                parentT = value;
                value?.children.Add(this);
                position = pos;
                rotation = rot;
                localScale = value == null ? scale : Div(scale, value.LossyScale);
                if (wasActive != go.activeInHierarchy)
                {
                    Engine.ActivationChanged(go, !wasActive);
                }
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            // An index out of range throws the list's ArgumentOutOfRangeException in this stub,
            // unlike Unity, which throws a UnityException.
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        public void Translate(Vector3 translation)
        {
            position = position + rotation * translation;
        }

        public void Rotate(Vector3 eulers)
        {
            localRotation = localRotation * Quaternion.Euler(eulers);
        }

        public void Rotate(float x, float y, float z)
        {
            Rotate(new Vector3(x, y, z));
        }

        public void Rotate(Vector3 axis, float angle)
        {
            localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        }

        internal Vector3 TransformPoint(Vector3 p)
        {
            return position + rotation * Vector3.Scale(LossyScale, p);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            return Div(Quaternion.Inverse(rotation) * (p - position), LossyScale);
        }

        private static Vector3 Div(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }
    }
}
