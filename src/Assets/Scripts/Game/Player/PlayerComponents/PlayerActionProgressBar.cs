/*
 * Shows a timed fill bar over the player. Init hooks it to the player's update and facing events,
 * and Show starts a countdown. Each update widens the fill sprite from zero toward its full width
 * until the time runs out, and then the bar hides itself. Vertical bars are rotated 90 degrees and
 * moved to the side anchor opposite the facing.
 */
using UnityEngine;

public class PlayerActionProgressBar : MonoBehaviour {
    public  GameObject    root;
    public  SpriteRenderer fill;
    public  Transform     anchorLeft;
    public  Transform     anchorRight;
    public  Transform     anchorTop;
    private UnitPlayer    player;

    private float endTime;
    private float time;
    private float startTime;
    private float fullTime;

    private float fullWidth;
    private float height;

    private bool activated;
    private bool horizontal;
    private Vector3 eulerAnglesVertical = new(0, 0, 90);

    public void Init(UnitPlayer player) {
        player.OnUpdate             += OnUpdate;
        player.OnFaceDirectionChanged += OnFaceDirectionChanged;
        this.player = player;
        fullWidth = fill.size.x;
        height    = fill.size.y;
    }

    public void Show(float time, bool horizontal = true) {
        if (time <= 0) return;
        Activate();
        this.horizontal = horizontal;
        if (horizontal) {
            root.transform.localPosition = anchorTop.localPosition;
        }
        else OnFaceDirectionChanged(player.FaceDirection);
        root.transform.localEulerAngles = horizontal ? Vector3.zero : eulerAnglesVertical;
        fullTime  = time;
        // The start is the Time.time cached by the last OnUpdate, not a fresh read of the clock.
        startTime = this.time;
        endTime   = this.time + fullTime;
    }

    public void ForceHide() {
        Deactivate();
    }

    private void OnUpdate() {
        time = Time.time;
        if (!activated) {
            return;
        }

        if (time < endTime) {
            // Fraction elapsed: for example, fullTime 2 with 0.5 s left gives 0.75, so the fill is
            // three quarters of fullWidth.
            float fTime = 1 - (endTime - time) / fullTime;
            float width = Mathf.Lerp(0, fullWidth, fTime);
            fill.size = new Vector2(width, height);
        }
        else { Deactivate(); }
    }

    private void OnFaceDirectionChanged(Direction8 dir) {
        if (!activated || horizontal) return;
        // Rightward facings and Down put the bar at the left anchor; Up and the leftward facings
        // put it at the right anchor.
        switch (dir) {
            case Direction8.UpRight:
            case Direction8.Right:
            case Direction8.DownRight:
            case Direction8.Down:
                root.transform.localPosition = anchorLeft.localPosition;
                break;
            case Direction8.Up:
            case Direction8.DownLeft:
            case Direction8.Left:
            case Direction8.UpLeft:
                root.transform.localPosition = anchorRight.localPosition;
                break;
        }
    }

    private void Deactivate() {
        root.SetActive(false);
        activated = false;
    }

    private void Activate() {
        root.SetActive(true);
        activated = true;
        // Each activation starts the fill empty.
        fill.size = new Vector2(0, height);
    }
}
