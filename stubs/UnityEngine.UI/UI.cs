// Stand-in for Unity's UI package (UnityEngine.UI: Graphic, Image, Text, Button) and its events
// (UnityEngine.Events). State is kept, nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>
    /// Serializable so that an instantiated copy gets its own copy of the listeners.
    /// </summary>
    [Serializable]
    public class UnityEvent
    {
        private List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        private Material assignedMaterial;

        public Color color = Color.white;

        /// <summary>
        /// Never null: a new material is made the first time none was set.
        /// </summary>
        public Material material
        {
            get => assignedMaterial ??= new Material();
            set => assignedMaterial = value;
        }

        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }
    }
}
