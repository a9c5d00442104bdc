// Easy Save 2 replacement (stand-in): the built-in handlers of the primitive types, string and enums.
using System;

public sealed class ES2_bool : ES2Type
{
    public ES2_bool() : base(typeof(bool)) { key = 1; }
    public override void Write(object data, ES2Writer writer) { writer.stream.Write((bool)data); }
    public override object Read(ES2Reader reader) { return reader.stream.ReadBoolean(); }
}

public sealed class ES2_byte : ES2Type
{
    public ES2_byte() : base(typeof(byte)) { key = 2; }
    public override void Write(object data, ES2Writer writer) { writer.stream.Write((byte)data); }
    public override object Read(ES2Reader reader) { return reader.stream.ReadByte(); }
}

public sealed class ES2_char : ES2Type
{
    public ES2_char() : base(typeof(char)) { key = 3; }
    public override void Write(object data, ES2Writer writer) { writer.stream.Write((char)data); }
    public override object Read(ES2Reader reader) { return reader.stream.ReadChar(); }
}

public sealed class ES2_decimal : ES2Type
{
    public ES2_decimal() : base(typeof(decimal)) { key = 4; }
    public override void Write(object data, ES2Writer writer) { writer.stream.Write((decimal)data); }
    public override object Read(ES2Reader reader) { return reader.stream.ReadDecimal(); }
}

public sealed class ES2_double : ES2Type
{
    public ES2_double() : base(typeof(double)) { key = 5; }
    public override void Write(object data, ES2Writer writer) { writer.stream.Write((double)data); }
    public override object Read(ES2Reader reader) { return reader.stream.ReadDouble(); }
}

public sealed class ES2_float : ES2Type
{
    public ES2_float() : base(typeof(float)) { key = 6; }
    public override void Write(object data, ES2Writer writer) { writer.stream.Write((float)data); }
    public override object Read(ES2Reader reader) { return reader.stream.ReadSingle(); }
}

public sealed class ES2_int : ES2Type
{
    public ES2_int() : base(typeof(int)) { key = 7; }
    public override void Write(object data, ES2Writer writer) { writer.stream.Write((int)data); }
    public override object Read(ES2Reader reader) { return reader.stream.ReadInt32(); }
}

public sealed class ES2_long : ES2Type
{
    public ES2_long() : base(typeof(long)) { key = 8; }
    public override void Write(object data, ES2Writer writer) { writer.stream.Write((long)data); }
    public override object Read(ES2Reader reader) { return reader.stream.ReadInt64(); }
}

public sealed class ES2_short : ES2Type
{
    public ES2_short() : base(typeof(short)) { key = 9; }
    public override void Write(object data, ES2Writer writer) { writer.stream.Write((short)data); }
    public override object Read(ES2Reader reader) { return reader.stream.ReadInt16(); }
}

public sealed class ES2_string : ES2Type
{
    public ES2_string() : base(typeof(string)) { key = 10; }
    public override void Write(object data, ES2Writer writer) { writer.stream.Write((string)data); }
    public override object Read(ES2Reader reader) { return reader.stream.ReadString(); }
}

public sealed class ES2_uint : ES2Type
{
    public ES2_uint() : base(typeof(uint)) { key = 11; }
    public override void Write(object data, ES2Writer writer) { writer.stream.Write((uint)data); }
    public override object Read(ES2Reader reader) { return reader.stream.ReadUInt32(); }
}

public sealed class ES2_ulong : ES2Type
{
    public ES2_ulong() : base(typeof(ulong)) { key = 12; }
    public override void Write(object data, ES2Writer writer) { writer.stream.Write((ulong)data); }
    public override object Read(ES2Reader reader) { return reader.stream.ReadUInt64(); }
}

public sealed class ES2_ushort : ES2Type
{
    public ES2_ushort() : base(typeof(ushort)) { key = 13; }
    public override void Write(object data, ES2Writer writer) { writer.stream.Write((ushort)data); }
    public override object Read(ES2Reader reader) { return reader.stream.ReadUInt16(); }
}

public sealed class ES2_sbyte : ES2Type
{
    public ES2_sbyte() : base(typeof(sbyte)) { key = 14; }
    public override void Write(object data, ES2Writer writer) { writer.stream.Write((sbyte)data); }
    public override object Read(ES2Reader reader) { return reader.stream.ReadSByte(); }
}

/// <summary>Any enum, as its underlying value; ES2Reader turns the number back into the enum type.</summary>
public sealed class ES2_Enum : ES2Type
{
    public ES2_Enum() : base(typeof(Enum)) { key = 15; }
    public override void Write(object data, ES2Writer writer) { writer.stream.Write(Convert.ToInt64(data)); }
    public override object Read(ES2Reader reader) { return reader.stream.ReadInt64(); }
}
