// Stand-in for the Anti-Cheat Toolkit's ObscuredDouble (CodeStage.AntiCheat.ObscuredTypes): a double kept xor-masked in memory.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredDouble : IEquatable<ObscuredDouble>
    {
        const long Mask = 0x1D3B5A7C96E4F021L;

        // default(ObscuredDouble) has key 0 and hidden 0, the bits of 0.0.
        long key;
        long hidden;

        ObscuredDouble(double value)
        {
            key = Mask;
            hidden = BitConverter.DoubleToInt64Bits(value) ^ Mask;
        }

        /// <summary>
        /// Reading never checks for tampering in this stub, unlike the toolkit, whose
        /// ObscuredCheatingDetector can report a changed value.
        /// </summary>
        double Value { get { return BitConverter.Int64BitsToDouble(hidden ^ key); } }

        public static implicit operator ObscuredDouble(double value) { return new ObscuredDouble(value); }
        public static implicit operator double(ObscuredDouble value) { return value.Value; }

        public bool Equals(ObscuredDouble other) { return Value.Equals(other.Value); }
        public override bool Equals(object obj) { return obj is ObscuredDouble && Equals((ObscuredDouble)obj); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value.ToString(); }
    }
}
