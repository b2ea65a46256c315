using UnityEngine;

namespace Code.OfficeGame.BattleMode.Timeline
{
    /// <summary>
    /// A hitbox checked in a frame, as a world matrix of the unit cube.
    /// </summary>
    public struct FrameHitboxVisual
    {
        public Matrix4x4 Matrix;
        public Color Color;
    }
}
