using UnityEngine;

namespace AsusAuraEffects
{
    /// <summary>
    /// Permanent keyboard effect: a part of the keyboard lit as a circle (an ellipse over the key grid) that grows
    /// from the centre or closes in from the edges as the fill ratio grows; the other keys are black.
    /// </summary>
    public class AuraCircleFillEffect
    {
        public enum CircleFillDirection
        {
            FromCenter,
            FromEdges
        }

        private readonly AuraKeyboardEffect keyboardEffect;

        private Color color;
        private float fillRatio;
        private CircleFillDirection direction;
        private bool isSet;

        public AuraCircleFillEffect(AuraKeyboardEffect keyboardEffect)
        {
            this.keyboardEffect = keyboardEffect;
        }

        /// <summary>
        /// Shows the fill now.
        /// </summary>
        public void Fill(Color color, float fillRatio, CircleFillDirection direction)
        {
            Set(color, fillRatio, direction);
            Apply();
        }

        /// <summary>
        /// Keeps the fill to show it when the running effect ends (Restore).
        /// </summary>
        public void Delay(Color color, float fillRatio, CircleFillDirection direction)
        {
            Set(color, fillRatio, direction);
        }

        /// <summary>
        /// Shows the last fill again.
        /// </summary>
        public void Restore()
        {
            if (isSet)
                Apply();
        }

        private void Set(Color color, float fillRatio, CircleFillDirection direction)
        {
            this.color = color;
            this.fillRatio = Mathf.Clamp01(fillRatio);
            this.direction = direction;
            isSet = true;
        }

        private void Apply()
        {
            int w = AsusAuraController.kbW;
            int h = AsusAuraController.kbH;
            uint r = keyboardEffect.intc(color.r);
            uint g = keyboardEffect.intc(color.g);
            uint b = keyboardEffect.intc(color.b);

            for (int x = 0; x < w; x++)
            {
                for (int y = 0; y < h; y++)
                {
                    bool lit = IsLit(KeyDistance(x, y, w, h));
                    AsusAuraController.auraService.UpdateDevKeyLightRGB(AsusAuraController.perKeyKeyboardType,
                        (uint)x, (uint)y, lit ? r : 0, lit ? g : 0, lit ? b : 0, 255);
                }
            }
        }

        private bool IsLit(float distance)
        {
            if (fillRatio <= 0f)
                return false;

            return direction == CircleFillDirection.FromCenter
                ? distance <= fillRatio
                : distance >= 1f - fillRatio;
        }

        /// <summary>
        /// Distance of a key from the keyboard's centre: 0 in the middle, 1 at the corners.
        /// </summary>
        private static float KeyDistance(int x, int y, int w, int h)
        {
            float cx = (w - 1) / 2f;
            float cy = (h - 1) / 2f;
            float dx = cx > 0 ? (x - cx) / cx : 0f;
            float dy = cy > 0 ? (y - cy) / cy : 0f;
            return Mathf.Sqrt((dx * dx + dy * dy) / 2f);
        }
    }
}
