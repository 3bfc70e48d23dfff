// Stand-in for InControl's PlayerTwoAxisAction (X from left/right actions, Y from down/up actions), recomputed each
// frame after the actions it is made of.
namespace InControl
{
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
