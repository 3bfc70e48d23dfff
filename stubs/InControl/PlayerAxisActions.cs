// Stand-in for InControl's PlayerOneAxisAction (positive minus negative action) and PlayerTwoAxisAction (X from
// left/right actions, Y from down/up actions), recomputed each frame after the actions they are made of.
namespace InControl
{
    public class PlayerOneAxisAction : OneAxisInputControl
    {
        public PlayerAction NegativeAction { get; }
        public PlayerAction PositiveAction { get; }

        internal PlayerOneAxisAction(PlayerAction negativeAction, PlayerAction positiveAction)
        {
            NegativeAction = negativeAction;
            PositiveAction = positiveAction;
        }

        internal void Update() => CommitWithValue(PositiveAction.Value - NegativeAction.Value);
    }

    public class PlayerTwoAxisAction : TwoAxisInputControl
    {
        public PlayerAction NegativeXAction { get; }
        public PlayerAction PositiveXAction { get; }
        public PlayerAction NegativeYAction { get; }
        public PlayerAction PositiveYAction { get; }

        internal PlayerTwoAxisAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
        {
            NegativeXAction = negativeX;
            PositiveXAction = positiveX;
            NegativeYAction = negativeY;
            PositiveYAction = positiveY;
        }

        internal void Update() =>
            CommitWithAxes(PositiveXAction.Value - NegativeXAction.Value, PositiveYAction.Value - NegativeYAction.Value);
    }
}
