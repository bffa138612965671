/*
 * Value struct holding one boolean flag per axis; the constructor sets all three at once.
 */
using UnityEngine;

namespace AnimationObject
{
    /**
     * 坐标轴锁定结构体
     */
    public struct AxisLocked
    {
        public bool X;
        public bool Y;
        public bool Z;

        public AxisLocked(bool x, bool y, bool z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }
    }
}
