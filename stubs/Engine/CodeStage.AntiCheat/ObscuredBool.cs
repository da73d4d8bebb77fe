// Stand-in for the Anti-Cheat Toolkit's ObscuredBool (CodeStage.AntiCheat.ObscuredTypes): a bool kept xor-masked in memory.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        const byte Mask = 0xA7;

        // default(ObscuredBool) has key 0 and hidden 0, which reads back as false.
        byte key;
        byte hidden;

        ObscuredBool(bool value)
        {
            key = Mask;
            hidden = (byte)((value ? 1 : 0) ^ Mask);
        }

        bool Value { get { return (hidden ^ key) != 0; } }

        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
        public static implicit operator bool(ObscuredBool value) { return value.Value; }

        public bool Equals(ObscuredBool other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is ObscuredBool && Equals((ObscuredBool)obj); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value.ToString(); }
    }
}
