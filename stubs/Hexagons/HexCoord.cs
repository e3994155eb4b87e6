// Stand-in for the Settworks.Hexagons library's HexCoord: axial hex coordinates (q, r) with the third
// cube coordinate S derived, written from the game's callers. Pointy-topped hexes whose centres are
// 2 units apart, so HexGrid's scaling by CellSize / 2 puts neighbours one cell apart.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Settworks.Hexagons
{
    public struct HexCoord : IEquatable<HexCoord>
    {
        static readonly float Sqrt3 = (float)Math.Sqrt(3.0);

        static readonly HexCoord[] directions =
        {
            new HexCoord(1, 0), new HexCoord(1, -1), new HexCoord(0, -1),
            new HexCoord(-1, 0), new HexCoord(-1, 1), new HexCoord(0, 1)
        };

        public readonly int q;
        public readonly int r;

        public HexCoord(int q, int r)
        {
            this.q = q;
            this.r = r;
        }

        public static HexCoord zero => default(HexCoord);

        // Third cube coordinate: q + r + S == 0.
        public int S => -q - r;

        public IEnumerable<HexCoord> Neighbors()
        {
            foreach (var d in directions)
                yield return this + d;
        }

        // Centre of the hex in hex units.
        public Vector2 Position()
        {
            return new Vector2(2f * q + r, Sqrt3 * r);
        }

        // The hex containing a point given in the units of Position().
        public static HexCoord AtPosition(Vector2 position)
        {
            float fr = position.y / Sqrt3;
            float fq = (position.x - fr) / 2f;
            float fs = -fq - fr;
            int rq = (int)Math.Round(fq), rr = (int)Math.Round(fr), rs = (int)Math.Round(fs);
            float dq = Math.Abs(rq - fq), dr = Math.Abs(rr - fr), ds = Math.Abs(rs - fs);
            // Cube rounding: the coordinate that moved most is recomputed from the other two.
            if (dq > dr && dq > ds)
                rq = -rr - rs;
            else if (dr > ds)
                rr = -rq - rs;
            return new HexCoord(rq, rr);
        }

        public static HexCoord operator +(HexCoord a, HexCoord b) => new HexCoord(a.q + b.q, a.r + b.r);
        public static bool operator ==(HexCoord a, HexCoord b) => a.q == b.q && a.r == b.r;
        public static bool operator !=(HexCoord a, HexCoord b) => !(a == b);

        public bool Equals(HexCoord other) => this == other;
        public override bool Equals(object obj) => obj is HexCoord other && this == other;
        public override int GetHashCode() => q * 397 ^ r;
        public override string ToString() => "(" + q + ", " + r + ")";
    }
}
