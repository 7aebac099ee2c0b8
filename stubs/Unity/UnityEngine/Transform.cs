// Stand-in for Unity's Transform and RectTransform: the hierarchy and its local and world
// positions, rotations and scales. A RectTransform's anchored position is its local position.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Transform m_Parent;
        internal readonly List<Transform> Children = new List<Transform>();

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return m_Parent; }
        }

        public int childCount => Children.Count;

        public Transform GetChild(int index)
        {
            return Children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return Children.ToArray().GetEnumerator();
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            Quaternion worldRotation = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            if (m_Parent != null)
            {
                m_Parent.Children.Remove(this);
            }
            m_Parent = newParent;
            if (newParent != null)
            {
                newParent.Children.Add(this);
            }
            // Only position and rotation are kept; Unity also adjusts localScale so that the world
            // scale stays the same.
            if (worldPositionStays)
            {
                position = world;
                rotation = worldRotation;
            }
            if (wasActive != gameObject.activeInHierarchy)
            {
                StandIn.Host.PropagateActivation(gameObject, !wasActive);
            }
        }

        public void SetAsFirstSibling()
        {
            if (m_Parent != null)
            {
                m_Parent.Children.Remove(this);
                m_Parent.Children.Insert(0, this);
            }
        }

        /// <summary>
        /// Looks only at direct children, by exact name; Unity's Find also follows slash-separated
        /// paths deeper into the hierarchy.
        /// </summary>
        public Transform Find(string childName)
        {
            foreach (Transform child in Children)
            {
                if (child.name == childName)
                {
                    return child;
                }
            }
            return null;
        }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = localScale;
                for (Transform p = m_Parent; p != null; p = p.m_Parent)
                {
                    s = Vector3.Scale(s, p.localScale);
                }
                return s;
            }
        }

        public Quaternion rotation
        {
            get { return m_Parent != null ? m_Parent.rotation * localRotation : localRotation; }
            set { localRotation = m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * value : value; }
        }

        public Vector3 position
        {
            get { return m_Parent != null ? m_Parent.TransformPoint(localPosition) : localPosition; }
            set { localPosition = m_Parent != null ? m_Parent.InverseTransformPoint(value) : value; }
        }

        public Vector3 TransformPoint(Vector3 local)
        {
            Vector3 p = rotation * Vector3.Scale(local, lossyScale);
            return position + p;
        }

        public Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 p = Quaternion.Inverse(rotation) * (world - position);
            Vector3 s = lossyScale;
            return new Vector3(s.x != 0 ? p.x / s.x : 0, s.y != 0 ? p.y / s.y : 0, s.z != 0 ? p.z / s.z : 0);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }
}
