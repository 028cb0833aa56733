// Stand-in for UnityEngine.Sprite, Renderer, SpriteRenderer and Animator (data only, nothing drawn or animated).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Animator : Behaviour
    {
        [System.NonSerialized]
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetTrigger(string name) => parameters[name] = true;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out object v) && v is int i ? i : 0;

        /// <summary>
        /// Does nothing in this stub, while Unity's Animator would switch to the named state.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
        }
    }
}
