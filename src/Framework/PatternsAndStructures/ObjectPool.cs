/*
 * Keeps a reusable stock of inactive copies of one prefab as children of this object. Awake
 * prebuilds m_InitialCount copies. PoolTake activates one from the queue and tracks it as taken,
 * growing the pool when the queue is empty, and PoolReturn reverses that. Clear returns every
 * taken object, and HardClear also destroys every idle one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorreMex.Framework.PatternsAndStructures
{
    /// <summary>
    /// How it works:
    /// * An empty gameObject uses this script as component
    /// * This empty object contains pooled objects as children
    /// * When pooling an object, it is deactivated and placed at the end of the queue
    /// * When taking an object, the queue is dequeued, with the object being activated
    /// </summary>
    public class ObjectPool : MonoBehaviour
    {
        public enum ExtensionMethod
        {
            Add,
            Double
        }

        public GameObject m_PooledObject;
        public int m_InitialCount;
        public ExtensionMethod m_ExtensionMethod = ExtensionMethod.Add;

        /// <summary>
        /// Holds the idle, inactive objects; m_TakenObjects holds those handed out.
        /// </summary>
        private Queue<GameObject> m_Pool;
        private List<GameObject> m_TakenObjects;

        public void Awake()
        {
            m_Pool = new Queue<GameObject>(m_InitialCount);
            m_TakenObjects = new List<GameObject>(0);

            CreateObjects();
        }

        public void CreateObjects()
        {
            for (int i = 0; i < m_InitialCount; i++)
            {
                AddToPool();
            }
        }

        public GameObject PoolTake()
        {
            // Only an empty queue triggers growth: Add creates one object, and Double follows the
            // rule below, so 4 taken with none idle adds 4 for a total of 8.
            if (m_Pool.Count == 0)
            {
                Debug.LogWarning("Instanciating at runtime, you might want to increase initial count");
                switch(m_ExtensionMethod)
                {
                    case ExtensionMethod.Add:
                        AddToPool();
                        break;
                    case ExtensionMethod.Double:
                    default:
                        // As many new objects as are taken, so the pool doubles; one for a pool
                        // that held none.
                        int addedCount = Mathf.Max(1, m_TakenObjects.Count);
                        for (int i = 0; i < addedCount; i++)
                        {
                            AddToPool();
                        }
                        break;
                }
            }

            GameObject o = m_Pool.Dequeue();
            o.SetActive(true);

            m_TakenObjects.Add(o);

            return o;
        }

        /// <summary>
        /// An object that was never taken is still enqueued, since List.Remove simply returns false
        /// for it.
        /// </summary>
        public void PoolReturn(GameObject o)
        {
            m_TakenObjects.Remove(o);
            o.SetActive(false);
            m_Pool.Enqueue(o);
        }

        public void Clear()
        {
            // Walks backwards because PoolReturn removes each entry from m_TakenObjects during the
            // loop.
            for (int i = m_TakenObjects.Count - 1; i >= 0; i--)
            {
                PoolReturn(m_TakenObjects[i]);
            }
        }

        /// <summary>
        /// Returns taken objects first so that they are destroyed too; Unity carries out Destroy at
        /// the end of the frame.
        /// </summary>
        public void HardClear()
        {
            Clear();

            while (m_Pool.Count > 0)
            {
                GameObject o = m_Pool.Dequeue();
                Destroy(o);
            }
        }

        private void AddToPool()
        {
            // Parented to this transform, which lets PooledParticle find its pool through
            // GetComponentInParent.
            GameObject o = Instantiate(m_PooledObject, transform);
            o.SetActive(false);
            m_Pool.Enqueue(o);
        }
    }
}
