using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.Bindings
{
    /// <summary>
    /// Binding which backs the prefab's pause screen.
    /// </summary>
    public class MinecraftPausePanelBinding: MonoBehaviour
    {
        public class Init
        {
            public Init(MinecraftPausePanelBinding backing)
            {
            }
        }

        /// <summary>
        /// The backing binding.
        /// </summary>
        [SerializeField, NotNull]
        private PausePanelBinding _pausePanelBinding;
        
        /// <summary>
        /// The backing binding.
        /// </summary>
        public PausePanelBinding pausePanelBinding
        {
            // Read-only view of the inspector-assigned field; NotNull only guides static analysis,
            // so an unassigned prefab reference still returns null here.
            get { return _pausePanelBinding; }
        }
    }
}
