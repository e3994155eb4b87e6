// Stand-in for Unity's Animator: there are no animations; it keeps the triggers set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private List<string> m_Triggers = new List<string>();

        public void SetTrigger(string name)
        {
            if (!m_Triggers.Contains(name))
                m_Triggers.Add(name);
        }

        // a trigger parameter reads as a bool, true while set
        public bool GetBool(string name) => m_Triggers.Contains(name);
    }
}
