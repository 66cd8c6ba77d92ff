// Stand-in for Unity's UI package (UnityEngine.UI): texts, images, sliders and buttons, holding
// what they would show; the host prints them.
using System;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = new Color(1, 1, 1);
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    /// <summary>The value is kept within minValue (0) and maxValue, also when maxValue changes.</summary>
    public class Slider : MonoBehaviour
    {
        float max = 1, current;

        public float maxValue { get { return max; } set { max = value; this.value = current; } }
        public float value { get { return current; } set { current = Math.Clamp(value, 0, max); } }
    }

    public class Button : MonoBehaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            Action listeners;

            public void AddListener(Action call) { listeners += call; }

            /// <summary>A click: runs the listeners in the order they were added.</summary>
            public void Invoke() { listeners?.Invoke(); }
        }
    }
}
