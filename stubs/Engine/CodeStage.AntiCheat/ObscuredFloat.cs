// Stand-in for the Anti-Cheat Toolkit's ObscuredFloat (CodeStage.AntiCheat.ObscuredTypes): a float kept xor-masked in memory.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredFloat : IEquatable<ObscuredFloat>
    {
        const int Mask = 0x3C5A69D2;

        // default(ObscuredFloat) has key 0 and hidden 0, the bits of 0f.
        int key;
        int hidden;

        ObscuredFloat(float value)
        {
            key = Mask;
            hidden = BitConverter.SingleToInt32Bits(value) ^ Mask;
        }

        float Value { get { return BitConverter.Int32BitsToSingle(hidden ^ key); } }

        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
        public static implicit operator float(ObscuredFloat value) { return value.Value; }

        public bool Equals(ObscuredFloat other) { return Value.Equals(other.Value); }
        public override bool Equals(object obj) { return obj is ObscuredFloat && Equals((ObscuredFloat)obj); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value.ToString(); }
    }
}
