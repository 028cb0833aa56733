// Stand-in for UnityEngine.UI (Graphic, Text, Image, InputField, Button) and TMPro.TextMeshProUGUI: data only, nothing drawn.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class InputField : MonoBehaviour
    {
        [SerializeField]
        private string m_Text = "";
        public int characterLimit;

        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                m_Text = characterLimit > 0 && value.Length > characterLimit ? value.Substring(0, characterLimit) : value;
            }
        }

        /// <summary>
        /// Empty here, as is ActivateInputField; in Unity they give the field focus and start
        /// editing.
        /// </summary>
        public void Select()
        {
        }

        public void ActivateInputField()
        {
        }
    }

    public class Button : MonoBehaviour
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public bool interactable = true;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
    }
}
