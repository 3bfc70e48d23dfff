// Stand-in for InControl's BindingListenOptions: what PlayerAction.ListenForBinding accepts (mouse buttons besides
// keys and gamepad controls, a binding to replace) and the callbacks it fires.
using System;

namespace InControl
{
    public class BindingListenOptions
    {
        public bool IncludeMouseButtons = false;

        // When set, the found binding takes this binding's place instead of being added.
        public BindingSource ReplaceBinding;

        public Action<PlayerAction, BindingSource> OnBindingAdded;
        public Action<PlayerAction> OnBindingEnded;
    }
}
