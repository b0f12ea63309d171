// Stand-in for Unity's UI and animation parts (UnityEngine.UI, UnityEngine.Events, Animator) and
// the LoopScrollRect plug-in: a button with its click event, a scroll that fills one row per entry
// through its data source, and an animator that keeps its parameters. A plain stand-in.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            _listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction listener in _listeners.ToArray())
            {
                listener();
            }
        }
    }
}

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> _parameters = new Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            _parameters[name] = value;
        }

        public bool GetBool(string name)
        {
            return _parameters.TryGetValue(name, out bool value) && value;
        }

        /// <summary>
        /// A trigger stays set until it is reset, as a trigger parameter does until a transition
        /// uses it.
        /// </summary>
        public void SetTrigger(string name)
        {
            _parameters[name] = true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public interface LoopScrollDataSource
    {
        void ProvideData(Transform transform, int idx);
    }

    /// <summary>
    /// Fills one row per entry from its cell prefab, asking the data source to fill each.
    /// </summary>
    public class LoopScrollRect : MonoBehaviour
    {
        public int totalCount;
        public GameObject cellPrefab;
        public LoopScrollDataSource dataSource;

        public void RefillCells(int offset = 0)
        {
            while (transform.childCount > 0)
            {
                Destroy(transform.GetChild(0).gameObject);
            }
            for (int index = offset; index < totalCount; index++)
            {
                GameObject cell = Instantiate(cellPrefab, transform);
                dataSource?.ProvideData(cell.transform, index);
            }
        }
    }
}
