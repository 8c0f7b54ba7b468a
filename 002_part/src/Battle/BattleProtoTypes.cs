// The proto enums, kept in their protocol spelling (protoc would rename their values), and the typed
// properties of the messages that carry them as ints.
public enum PROTO_MESSAGETIP_TYPE
{
    PROTO_MESSAGETIP_TYPE_EXP = 1,
    PROTO_MESSAGETIP_TYPE_LEVELUP = 2,
    PROTO_MESSAGETIP_TYPE_ITEM = 3
}

public enum PROTO_EXP_TYPE
{
    PROTO_EXP_TYPE_PLAYER = 0,
    PROTO_EXP_TYPE_PET = 1,
    PROTO_EXP_TYPE_SKILL = 2
}

public enum PROTO_CHANNEL_TYPE
{
    PROTO_CHANNEL_TYPE_SYSTEM = 1
}

public partial class Proto_SC_ToolTip
{
    public PROTO_MESSAGETIP_TYPE Type
    {
        get => (PROTO_MESSAGETIP_TYPE)TipType;
        set => TipType = (int)value;
    }
}

public partial class Proto_MessageTip_Exp
{
    public PROTO_EXP_TYPE Type
    {
        get => (PROTO_EXP_TYPE)ExpType;
        set => ExpType = (int)value;
    }
}

public partial class Proto_LevelUp
{
    public PROTO_EXP_TYPE Type
    {
        get => (PROTO_EXP_TYPE)ExpType;
        set => ExpType = (int)value;
    }
}

public partial class Proto_SC_TalkEx
{
    public PROTO_CHANNEL_TYPE Channel
    {
        get => (PROTO_CHANNEL_TYPE)ChannelType;
        set => ChannelType = (int)value;
    }
}
