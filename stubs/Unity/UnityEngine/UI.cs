// Stand-in for Unity UI (UnityEngine.UI, UnityEngine.Events), TextMesh Pro's TMP_Text and SVG
// Importer's SVGAsset, SVGRenderer and SVGImage. Nothing is drawn: graphics keep their values, and
// a UnityEvent keeps persistent calls (target and method, as a scene saves them, re-pointed by
// Instantiate) and runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal class PersistentCall
        {
            public object Target;
            public MethodInfo Method;
            public object[] Arguments;
        }

        internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        /// <summary>Adds a call saved with the event, as the editor does; Instantiate re-points its target.</summary>
        public void AddPersistentListener(UnityAction call)
        {
            m_PersistentCalls.Add(new PersistentCall { Target = call.Target, Method = call.Method, Arguments = null });
        }

        public void AddPersistentListener<T>(UnityAction<T> call, T argument)
        {
            m_PersistentCalls.Add(new PersistentCall { Target = call.Target, Method = call.Method, Arguments = new object[] { argument } });
        }

        protected void InvokePersistent()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.Target is Object o && o == null)
                {
                    continue;
                }
                StandIn.Host.Guard(() => call.Method.Invoke(call.Target, call.Arguments));
            }
        }

        internal UnityEventBase CloneRemapped(Func<object, object> remap)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (PersistentCall call in m_PersistentCalls)
            {
                copy.m_PersistentCalls.Add(new PersistentCall { Target = remap(call.Target), Method = call.Method, Arguments = call.Arguments });
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// Runs only the persistent calls; Unity's Invoke also runs listeners added at runtime with
        /// AddListener.
        /// </summary>
        public void Invoke()
        {
            InvokePersistent();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public Material material;

        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Image : Graphic
    {
        public float fillAmount = 1f;
        public Sprite overrideSprite;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class ScrollRect : Behaviour
    {
        public Vector2 normalizedPosition = Vector2.one;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = string.Empty;
    }
}

namespace SVGImporter
{
    using UnityEngine;

    public class SVGAsset : ScriptableObject
    {
        /// <summary>The drawing's size in canvas units.</summary>
        public Vector2 size = new Vector2(100, 100);
    }

    public class SVGRenderer : Behaviour
    {
        public SVGAsset vectorGraphics;
        public Material opaqueMaterial;
        public Material transparentMaterial;
    }

    public class SVGImage : UnityEngine.UI.Graphic
    {
        public SVGAsset vectorGraphics;

        public void SetNativeSize()
        {
            if (vectorGraphics != null)
            {
                rectTransform.sizeDelta = vectorGraphics.size;
            }
        }
    }
}
