// Stand-in for the Anti-Cheat Toolkit's ObscuredInt (CodeStage.AntiCheat.ObscuredTypes): an int kept xor-masked in memory.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        const int Mask = 0x5A3C96E1;

        // default(ObscuredInt) has key 0 and hidden 0, which reads back as 0.
        int key;
        int hidden;

        ObscuredInt(int value)
        {
            key = Mask;
            hidden = value ^ Mask;
        }

        int Value { get { return hidden ^ key; } }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.Value; }

        public bool Equals(ObscuredInt other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is ObscuredInt && Equals((ObscuredInt)obj); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value.ToString(); }
    }
}
