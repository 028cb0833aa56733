// Stand-in for UnityEngine.Component, Behaviour, MonoBehaviour and the coroutine yield types
// (life cycle and coroutines are run by Engine).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        [NonSerialized] internal bool awoken, live, started, pending;

        internal override bool Alive => !destroyed && go is not null;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;

        public override string name => go?.name;

        public T GetComponent<T>() => go.GetComponent<T>();

        /// <summary>
        /// The options argument is ignored, so a missing receiver passes silently here even with
        /// SendMessageOptions.RequireReceiver, where Unity logs an error.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Engine.Send(go, methodName, value);

        public void SendMessage(string methodName, SendMessageOptions options) => Engine.Send(go, methodName, null);
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                    Engine.Refresh(this);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopAllCoroutines() => Engine.StopCoroutines(this);

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int frame;
        internal double due;
        internal bool done;
    }
}
