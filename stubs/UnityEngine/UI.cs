// Stand-in for Unity UI (UnityEngine.UI) and TextMeshPro (TMPro): widgets that hold their values.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic { }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Toggle : Behaviour
    {
        /// <summary>
        /// A plain field that fires no event, unlike Unity's Toggle, whose isOn setter invokes
        /// onValueChanged.
        /// </summary>
        public bool isOn;
    }

    public class Slider : Behaviour
    {
        float current;
        public float maxValue = 1f;
        // Set by the start, as the inspector would
        internal Action<float> onValueChanged;

        public float value
        {
            get => current;
            // Stores any number without clamping to maxValue, unlike Unity's Slider, which clamps
            // the value into its range before storing it.
            set
            {
                if (value == current)
                    return;
                current = value;
                onValueChanged?.Invoke(value);
            }
        }
    }

    public class GridLayoutGroup : Behaviour
    {
        public Vector2 cellSize, spacing;
    }
}

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class TMP_InputField : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class TMP_Dropdown : Behaviour
    {
        public class OptionData
        {
            public string text;
            public OptionData(string _text) { text = _text; }
        }

        int current;
        public List<OptionData> options = new List<OptionData>();
        // Set by the start, as the inspector would
        internal Action<int> onValueChanged;

        // A different number fires onValueChanged
        public int value
        {
            get => current;
            set
            {
                if (value == current || options.Count == 0)
                    return;
                current = Math.Clamp(value, 0, options.Count - 1);
                onValueChanged?.Invoke(current);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            current = 0;
        }

        public void AddOptions(List<OptionData> _options) => options.AddRange(_options);
        public void RefreshShownValue() { }
    }
}
