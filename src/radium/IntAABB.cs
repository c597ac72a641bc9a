/*
 * Integer axis-aligned box on the IntVec3 grid, stored as six bounds that are inclusive on both
 * ends. Callers set it from two corner vectors, shift it with + and -, clamp it into another
 * range, test whether points lie inside and print it through an implicit string conversion. The
 * bounds are stored as given, without being put in order.
 */
namespace radium
{
    public class IntAABB
    {
        public int minX, maxX, minY, maxY, minZ, maxZ;
        
        public IntAABB()
        { }

        public IntAABB(IntVec3 min, IntVec3 max)
        {
            this.Set(min, max);
        }

        public void Set(IntVec3 min, IntVec3 max)
        {
            this.minX = min.x;
            this.maxX = max.x;
            this.minY = min.y;
            this.maxY = max.y;
            this.minZ = min.z;
            this.maxZ = max.z;
        }

        public IntVec3 Min()
        {
            return new IntVec3(this.minX, this.minY, this.minZ);
        }

        public IntVec3 Max()
        {
            return new IntVec3(this.maxX, this.maxY, this.maxZ);
        }

        /// <summary>
        /// Range is max minus min, not a count of cells: minX 2 and maxX 5 give XRange 3, yet
        /// PointInside accepts x from 2 to 5, which is four values.
        /// </summary>
        public int XRange()
        { return this.maxX - this.minX; }

        public int YRange()
        { return this.maxY - this.minY; }

        public int ZRange()
        { return this.maxZ - this.minZ; }

        /// <summary>
        /// Clamps each of the six bounds separately into that axis's [min, max]; minX -4 and maxX
        /// 40 clamped to 0..31 become 0 and 31. A box lying wholly outside on one side collapses
        /// onto that face, with both bounds equal.
        /// </summary>
        public void Clamp(IntVec3 min, IntVec3 max)
        {
            this.minX = (this.minX < min.x ? min.x : (this.minX > max.x ? max.x : this.minX));
            this.maxX = (this.maxX < min.x ? min.x : (this.maxX > max.x ? max.x : this.maxX));

            this.minY = (this.minY < min.y ? min.y : (this.minY > max.y ? max.y : this.minY));
            this.maxY = (this.maxY < min.y ? min.y : (this.maxY > max.y ? max.y : this.maxY));

            this.minZ = (this.minZ < min.z ? min.z : (this.minZ > max.z ? max.z : this.minZ));
            this.maxZ = (this.maxZ < min.z ? min.z : (this.maxZ > max.z ? max.z : this.maxZ));
        }

        /// <summary>
        /// Bounds are inclusive, so a point on any face counts as inside.
        /// </summary>
        public bool PointInside(IntVec3 p)
        {
            return p.x <= this.maxX && p.x >= this.minX &&
                   p.y <= this.maxY && p.y >= this.minY &&
                   p.z <= this.maxZ && p.z >= this.minZ;
        }

        /// <summary>
        /// Shifts both corners by b, so the ranges are unchanged. It returns a new box and leaves a
        /// untouched.
        /// </summary>
        public static IntAABB operator-(IntAABB a, IntVec3 b)
        {
            return new IntAABB()
            {
                minX = a.minX - b.x,
                maxX = a.maxX - b.x,
                minY = a.minY - b.y,
                maxY = a.maxY - b.y,
                minZ = a.minZ - b.z,
                maxZ = a.maxZ - b.z
            };
        }

        public static IntAABB operator +(IntAABB a, IntVec3 b)
        {
            return new IntAABB()
            {
                minX = a.minX + b.x,
                maxX = a.maxX + b.x,
                minY = a.minY + b.y,
                maxY = a.maxY + b.y,
                minZ = a.minZ + b.z,
                maxZ = a.maxZ + b.z
            };
        }

        /// <summary>
        /// Lets a box be used where a string is expected, giving text such as min(0, 0, 0) max(31,
        /// 255, 31).
        /// </summary>
        public static implicit operator string(IntAABB input)
        {
            return "min(" + input.minX.ToString() + ", " + input.minY.ToString() + ", " + input.minZ.ToString() +
                ") max(" + input.maxX.ToString() + ", " + input.maxY.ToString() + ", " + input.maxZ.ToString() + ")";
        }

    }
}
