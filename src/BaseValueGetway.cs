/*
 * Defines the serializable shapes that JSON from the server is parsed into, plus the request path
 * constants. Responses inherit BaseHTTPResponse so they can fill the typed data field of the
 * generic BaseHTTPHandler envelope. Fields are public so that Unity's JsonUtility can map JSON
 * keys onto them by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region API - Call TCP

public class HttpConstant
{
    /// <summary>
    /// Each path is appended to the base URI, so it carries no leading slash.
    /// </summary>
    public static string LoginPath = "login";
    public static string JoinGamePath = "join-game";
    public static string LeaveGamePath = "leave-game";
}

[System.Serializable]
public class BaseHTTPHandler<T> where T : BaseHTTPResponse
{
    /// <summary>
    /// This default holds only until parsed JSON sets the field.
    /// </summary>
    public int status = 1;
    public T data;
}

[System.Serializable]
public class BaseHTTPResponse
{
}


[System.Serializable]
public class VersionAppResponse : BaseHTTPResponse
{
    public string version;
}

[System.Serializable]
public class BaseTCPHandler
{
    public int action = 1;
}

[Serializable]
public class GUID
{
    public string guid;
}

[Serializable]
public class TableGUID
{
    public string tableGuid;
}

#endregion API - Call TCP

#region API - Join Game

[Serializable]
public class JoinGameResponse : BaseHTTPResponse
{
    public string gameType;
    public List<GameTable> tables;
}

/// <summary>
/// Inherits tableGuid, so each table's JSON carries its id under that key.
/// </summary>
[Serializable]
public class GameTable : TableGUID
{
    public string name;
    /// <summary>
    /// Gold is read as a string, not a number.
    /// </summary>
    public string gold;
    public int count;
    public int max;
    public int type;
}
#endregion API - Join Game

#region API - Login

[Serializable]
public class LoginResponse : BaseHTTPResponse
{
    public UserInfor userInfor;
    public UserData userData;
    public List<GameType> gameList;
}

[Serializable]
public class UserInfor
{
    public string guid;
    public string nickname;
}

[Serializable]
public class UserData
{
}

[Serializable]
public class GameType
{
    public string type;
    public string name;
}
#endregion  API - Login
