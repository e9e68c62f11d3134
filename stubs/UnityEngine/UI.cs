// Stand-in for Unity's UI and events (UnityEngine.UI: Graphic, Image, Text, Button, ScrollRect, CanvasScaler;
// UnityEngine.Events: UnityEvent), written for this project from the game's calls. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events {
    public delegate void UnityAction();

    // Listeners added at run time; Instantiate does not copy them (the class is not serialized).
    public class UnityEvent {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) {
            listeners.Add(call);
        }

        public void Invoke() {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI {
    public class Graphic : Behaviour {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Image : Graphic {
        public Sprite sprite;
    }

    public class Text : Graphic {
        public string text;
    }

    public class Button : Behaviour {
        public class ButtonClickedEvent : UnityEvent {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public bool interactable = true;

        public Image image { get { return GetComponent<Image>(); } }
    }

    public class ScrollRect : Behaviour {
        public float verticalNormalizedPosition = 1;
    }

    public class CanvasScaler : Behaviour {
        public float matchWidthOrHeight;
    }
}
