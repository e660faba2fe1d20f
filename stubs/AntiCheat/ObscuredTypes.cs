// Stand-in for Code Stage Anti-Cheat Toolkit's obscured types
// (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt, ObscuredDouble): they hold the plain value and
// convert to and from the plain type, so they act as it does.

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt
    {
        readonly int value;
        ObscuredInt(int value) { this.value = value; }

        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
        public static implicit operator int(ObscuredInt value) => value.value;
        public static ObscuredInt operator ++(ObscuredInt input) => new ObscuredInt(input.value + 1);
        public static ObscuredInt operator --(ObscuredInt input) => new ObscuredInt(input.value - 1);
        public override string ToString() => value.ToString();
    }

    public struct ObscuredDouble
    {
        readonly double value;
        ObscuredDouble(double value) { this.value = value; }

        public static implicit operator ObscuredDouble(double value) => new ObscuredDouble(value);
        public static implicit operator double(ObscuredDouble value) => value.value;
        public override string ToString() => value.ToString();
    }
}
