// Stand-in for the Unity engine's UI and events (UnityEngine.UI, UnityEngine.Events), with only the
// members that the game, the example and the tests call. Written from those calls; Engine.Click
// presses a button.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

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
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Image : Graphic { }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
        public bool interactable = true;
    }
}
