/*
 * Fires a checkpoint once when an object tagged Player enters this trigger. The component disables
 * itself, invokes its event, optionally despawns Tinky, and then records the checkpoint.
 */
using UnityEngine;
using UnityEngine.Events;

namespace STR.Quests
{
    public class BasementCheckpoint : MonoBehaviour
    {
        public bool _despawnTinky = false;

        [SerializeField] public UnityEvent _onEnter;

        // Start is called before the first frame update
        void Start() { }

        private void OnTriggerEnter(Collider col)
        {
            // Unity still sends trigger messages to disabled components, hence this check.
            // Enabling the component again re-arms it.
            if (enabled == false) return;

            if (col.CompareTag("Player"))
            {
                enabled = false;
                _onEnter.Invoke();

                if (_despawnTinky)
                {
                    BasementQuestLine.DespawnTinky();
                }

                BasementQuestLine.SetCheckpoint();
            }
        }
    }
}
