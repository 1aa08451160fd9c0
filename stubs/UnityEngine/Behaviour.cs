// Stand-in for UnityEngine.Behaviour (Unity engine): a component that can be enabled or disabled.
using System;

namespace UnityEngine
{
    public partial class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; if (go != null) EngineLoop.Refresh(go); }
        }

        public bool isActiveAndEnabled => _enabled && go.activeInHierarchy;
    }
}
