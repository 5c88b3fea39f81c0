// Stands in for a persistent listener set in Unity's inspector: a control's event calls a handler on a script.
using System;
using System.Reflection;
using UnityEngine;

namespace Start
{
    public class InspectorCall : MonoBehaviour
    {
        public MonoBehaviour target;
        public string method;
        // When set, the handler's one argument is this fixed number instead of the control's value.
        public bool hasArgument;
        public int argument;

        public void Call()
        {
            Invoke(null);
        }

        public void CallBool(bool value)
        {
            Invoke(value);
        }

        public void CallFloat(float value)
        {
            Invoke(value);
        }

        public void CallString(string value)
        {
            Invoke(value);
        }

        private void Invoke(object value)
        {
            if (target == null)
            {
                return;
            }
            foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (m.Name != method || m.GetParameters().Length > 1)
                {
                    continue;
                }
                ParameterInfo[] ps = m.GetParameters();
                object[] args = new object[ps.Length];
                if (ps.Length == 1)
                {
                    object raw = hasArgument ? argument : value;
                    args[0] = raw == null ? null : Convert.ChangeType(raw, ps[0].ParameterType);
                }
                try
                {
                    m.Invoke(target, args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
                return;
            }
        }
    }
}
