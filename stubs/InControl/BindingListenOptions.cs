// Stand-in for InControl's BindingListenOptions (what PlayerAction.ListenForBinding accepts and the callbacks it
// fires) and BindingSourceRejectionType (why a found binding was refused).
using System;

namespace InControl
{
    public enum BindingSourceRejectionType
    {
        None, DuplicateBindingOnAction, DuplicateBindingOnActionSet,
    }

    public class BindingListenOptions
    {
        public bool IncludeControllers = true;
        public bool IncludeKeys = true;
        public bool IncludeMouseButtons = false;
        public bool IncludeMouseScrollWheel = false;

        // 0 = no limit; past the limit the oldest binding (of the same type, for the per-type limit) is removed.
        public uint MaxAllowedBindings = 0;
        public uint MaxAllowedBindingsPerType = 0;

        public bool AllowDuplicateBindingsPerSet = false;
        public bool UnsetDuplicateBindingsOnSet = false;

        // When set, the found binding takes this binding's place instead of being added.
        public BindingSource ReplaceBinding;

        // Return false to ignore the found binding (listening goes on).
        public Func<PlayerAction, BindingSource, bool> OnBindingFound;
        public Action<PlayerAction, BindingSource> OnBindingAdded;
        public Action<PlayerAction, BindingSource, BindingSourceRejectionType> OnBindingRejected;
        public Action<PlayerAction> OnBindingEnded;
    }
}
