/*
 * View-side pieces: tab buttons that track selection, tab panels shown and hidden by activating
 * their object, a loop scroll source that passes each row to its listeners, a guild row label, and
 * unit animation calls that set animator parameters by name.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DalleMex.Presentation
{
    public class VisualElementCreatedEvent
    {
        public string Name;
        public string Scene;
    }

    public class TabButtonElement : MonoBehaviour
    {
        public bool Selected { get; private set; }

        public void OnSelect()
        {
            Selected = true;
        }

        public void OnUnselect()
        {
            Selected = false;
        }
    }

    public class ExtendedTabButtonElement : TabButtonElement
    {
        public int Index;
    }

    /// <summary>
    /// A tab's panel; the parent's lifecycle calls are for tabs that react to them.
    /// </summary>
    public class TabBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Null until SetParent is called.
        /// </summary>
        protected Behaviour Parent { get; private set; }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Deactivating the object also stops its Update calls and any running coroutines.
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void SetParent(Behaviour parent)
        {
            Parent = parent;
        }

        public virtual void OnActivateParent()
        {
        }

        public virtual void OnDeactivateParent()
        {
        }

        public virtual void OnDeactivateParentCompleted()
        {
        }

        public virtual void OnActivateParentCompleted()
        {
        }
    }

    /// <summary>
    /// The data source of its object's loop scroll: each row it fills raises UpdateCellEvent.
    /// </summary>
    public class LoopScrollModel : MonoBehaviour, LoopScrollDataSource
    {
        public event Action<Transform, int> UpdateCellEvent;

        private void Awake()
        {
            // Needs a LoopScrollRect on the same object; otherwise GetComponent gives null and
            // this line throws.
            GetComponent<LoopScrollRect>().dataSource = this;
        }

        public void ProvideData(Transform transform, int idx)
        {
            // With no listener, the row is left as it was.
            if (UpdateCellEvent == null) return;
            UpdateCellEvent(transform, idx);
        }
    }

    public class RecommendedGuildBehaviour : MonoBehaviour
    {
        public TMPro.TextMeshProUGUI NameText;

        public void SetGuildData(Multiplayer.GuildData guildData)
        {
            // Shows the name and member count, e.g. "Cats (12)".
            NameText.text = guildData.Name + " (" + guildData.Members + ")";
        }
    }

    public class UnitAnimator : MonoBehaviour
    {
        private Animator Animator
        {
            // Looked up on each call, so every play call does a component lookup.
            get { return GetComponent<Animator>(); }
        }

        public void PlayWalking()
        {
            // Walking is a bool that stays on until StopWalking; the hit and the attacks are
            // triggers that fire once.
            Animator.SetBool("Walking", true);
        }

        public void StopWalking()
        {
            Animator.SetBool("Walking", false);
        }

        public void PlayGotHit()
        {
            Animator.SetTrigger("GotHit");
        }

        public void PlayBasicAttack()
        {
            Animator.SetTrigger("BasicAttack");
        }

        public void PlaySpecialAttack()
        {
            Animator.SetTrigger("SpecialAttack");
        }
    }

    public class UnitView : MonoBehaviour
    {
        public UnitAnimator UnitAnimator
        {
            // Same lookup pattern: the animator component on this object, or null if it has none.
            get { return GetComponent<UnitAnimator>(); }
        }
    }
}
