/*
 * Keeps the latest server red-dot message for each type and character uid, and raises each
 * arriving one on OnRedPointEvent with its uid. OnInit registers the handler and OnDestroy removes
 * it; readers query the cache through GetRedPointInfoByType.
 */
using System.Collections.Generic;
using Hotfix.Core;

public enum PROTO_REDPOINT_TYPE
{
    PROTO_REDPOINT_TYPE_NONE = 0,
    PROTO_REDPOINT_TYPE_FAMILY = 1,
    PROTO_REDPOINT_TYPE_ACTIVITY = 2
}

public partial class Proto_SC_RedPoint
{
    /// <summary>
    /// Casts the wire integer TypeId to the enum and back; a number outside the listed values
    /// passes through unchanged.
    /// </summary>
    public PROTO_REDPOINT_TYPE Type
    {
        get { return (PROTO_REDPOINT_TYPE)TypeId; }
        set { TypeId = (int)value; }
    }
}

/// <summary>The red dots from the server: the last of each type per character, raised on OnRedPointEvent (uid, Proto_SC_RedPoint).</summary>
public class RedDotManager : Manager<RedDotManager>
{
    public readonly MEvent<string, object> OnRedPointEvent = new MEvent<string, object>();

    private readonly Dictionary<(PROTO_REDPOINT_TYPE, string), Proto_SC_RedPoint> m_Cache = new Dictionary<(PROTO_REDPOINT_TYPE, string), Proto_SC_RedPoint>();

    protected override void OnInit()
    {
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_RED_POINT_FUNC, OnRedPoint);
    }

    protected override void OnDestroy()
    {
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_RED_POINT_FUNC, OnRedPoint);
    }

    private void OnRedPoint(byte[] data)
    {
        var info = NetManager.ReadMsg<Proto_SC_RedPoint>(data);
        // A later message of the same type and uid replaces the earlier one.
        m_Cache[(info.Type, info.KUid)] = info;
        OnRedPointEvent.Dispatch(info.KUid, info);
    }

    /// <summary>The last dots of the type for the character, or null.</summary>
    public Proto_SC_RedPoint GetRedPointInfoByType(PROTO_REDPOINT_TYPE type, string uid)
    {
        // A null uid is looked up as "", so it finds an entry stored under an empty KUid.
        return m_Cache.TryGetValue((type, uid ?? ""), out Proto_SC_RedPoint info) ? info : null;
    }
}
