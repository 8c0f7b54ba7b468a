using System;
using System.Collections.Generic;

/// <summary>One server of a group in the server list.</summary>
public class ServerInfo
{
    public string name;
    public int hot;
    public int mobiFlag;
    public int index;
}

public class ServerGroupInfo
{
    public string GroupName;
    public List<ServerInfo> Servers = new List<ServerInfo>();
}

public class ServerList
{
    public List<ServerGroupInfo> ListServer = new List<ServerGroupInfo>();
}

/// <summary>A saved account: its login name and password.</summary>
public class AccountInfo
{
    public string cdkey;
    public string pass;
}

/// <summary>The account service's answer (state 0 message, 1 new credentials, 2 the roles).</summary>
public class OperationAccount
{
    public int state;
    public string msg;
    public string name;
    public string pass;
    public IEnumerable<AccountInfo> roles;
}

/// <summary>The server list and the saved accounts, loaded from the client's settings.</summary>
public class DataCenterHotfix
{
    public static ServerList serverList = new ServerList();

    public List<AccountInfo> Account = new List<AccountInfo>();
}
