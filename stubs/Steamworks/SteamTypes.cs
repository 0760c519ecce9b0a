// Stands in for Steamworks.NET's handle and identifier types (CSteamID, CGameID, AppId_t, SteamAPICall_t,
// PublishedFileId_t, UGCHandle_t, UGCUpdateHandle_t, Controller*Handle_t): plain value types keeping their numbers.
using System;

namespace Steamworks
{
    /// <summary>
    /// Only a zero number counts as invalid in this stub, while Steamworks.NET's IsValid also
    /// rejects out-of-range account types and universes and some IDs whose account part is zero.
    /// </summary>
    public struct CSteamID : IEquatable<CSteamID>, IComparable<CSteamID>
    {
        public static readonly CSteamID Nil = new CSteamID();
        public ulong m_SteamID;

        public CSteamID(ulong ulSteamID)
        {
            m_SteamID = ulSteamID;
        }

        public bool IsValid()
        {
            return m_SteamID != 0;
        }

        /// <summary>
        /// This stub gives the low 32 bits as a plain ulong, whereas Steamworks.NET returns them as
        /// an AccountID_t.
        /// </summary>
        public ulong GetAccountID()
        {
            return m_SteamID & 0xFFFFFFFFul;
        }

        public static explicit operator CSteamID(ulong value) { return new CSteamID(value); }
        public static explicit operator ulong(CSteamID that) { return that.m_SteamID; }
        public static bool operator ==(CSteamID x, CSteamID y) { return x.m_SteamID == y.m_SteamID; }
        public static bool operator !=(CSteamID x, CSteamID y) { return !(x == y); }
        public override bool Equals(object other) { return other is CSteamID && this == (CSteamID)other; }
        public bool Equals(CSteamID other) { return m_SteamID == other.m_SteamID; }
        public int CompareTo(CSteamID other) { return m_SteamID.CompareTo(other.m_SteamID); }
        public override int GetHashCode() { return m_SteamID.GetHashCode(); }
        public override string ToString() { return m_SteamID.ToString(); }
    }

    public struct CGameID : IEquatable<CGameID>
    {
        public ulong m_GameID;

        public CGameID(ulong gameID)
        {
            m_GameID = gameID;
        }

        public CGameID(AppId_t appId)
        {
            m_GameID = appId.m_AppId;
        }

        public AppId_t AppID()
        {
            return new AppId_t((uint)(m_GameID & 0xFFFFFFul));
        }

        public static explicit operator CGameID(ulong value) { return new CGameID(value); }
        public static explicit operator ulong(CGameID that) { return that.m_GameID; }
        public static bool operator ==(CGameID x, CGameID y) { return x.m_GameID == y.m_GameID; }
        public static bool operator !=(CGameID x, CGameID y) { return !(x == y); }
        public override bool Equals(object other) { return other is CGameID && this == (CGameID)other; }
        public bool Equals(CGameID other) { return m_GameID == other.m_GameID; }
        public override int GetHashCode() { return m_GameID.GetHashCode(); }
        public override string ToString() { return m_GameID.ToString(); }
    }

    public struct AppId_t : IEquatable<AppId_t>
    {
        public static readonly AppId_t Invalid = new AppId_t(0);
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public static explicit operator AppId_t(uint value) { return new AppId_t(value); }
        public static explicit operator uint(AppId_t that) { return that.m_AppId; }
        public static bool operator ==(AppId_t x, AppId_t y) { return x.m_AppId == y.m_AppId; }
        public static bool operator !=(AppId_t x, AppId_t y) { return !(x == y); }
        public override bool Equals(object other) { return other is AppId_t && this == (AppId_t)other; }
        public bool Equals(AppId_t other) { return m_AppId == other.m_AppId; }
        public override int GetHashCode() { return m_AppId.GetHashCode(); }
        public override string ToString() { return m_AppId.ToString(); }
    }

    public struct SteamAPICall_t : IEquatable<SteamAPICall_t>
    {
        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0);
        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value)
        {
            m_SteamAPICall = value;
        }

        public static explicit operator SteamAPICall_t(ulong value) { return new SteamAPICall_t(value); }
        public static explicit operator ulong(SteamAPICall_t that) { return that.m_SteamAPICall; }
        public static bool operator ==(SteamAPICall_t x, SteamAPICall_t y) { return x.m_SteamAPICall == y.m_SteamAPICall; }
        public static bool operator !=(SteamAPICall_t x, SteamAPICall_t y) { return !(x == y); }
        public override bool Equals(object other) { return other is SteamAPICall_t && this == (SteamAPICall_t)other; }
        public bool Equals(SteamAPICall_t other) { return m_SteamAPICall == other.m_SteamAPICall; }
        public override int GetHashCode() { return m_SteamAPICall.GetHashCode(); }
        public override string ToString() { return m_SteamAPICall.ToString(); }
    }

    public struct PublishedFileId_t : IEquatable<PublishedFileId_t>
    {
        public static readonly PublishedFileId_t Invalid = new PublishedFileId_t(0);
        public ulong m_PublishedFileId;

        public PublishedFileId_t(ulong value)
        {
            m_PublishedFileId = value;
        }

        public static explicit operator PublishedFileId_t(ulong value) { return new PublishedFileId_t(value); }
        public static explicit operator ulong(PublishedFileId_t that) { return that.m_PublishedFileId; }
        public static bool operator ==(PublishedFileId_t x, PublishedFileId_t y) { return x.m_PublishedFileId == y.m_PublishedFileId; }
        public static bool operator !=(PublishedFileId_t x, PublishedFileId_t y) { return !(x == y); }
        public override bool Equals(object other) { return other is PublishedFileId_t && this == (PublishedFileId_t)other; }
        public bool Equals(PublishedFileId_t other) { return m_PublishedFileId == other.m_PublishedFileId; }
        public override int GetHashCode() { return m_PublishedFileId.GetHashCode(); }
        public override string ToString() { return m_PublishedFileId.ToString(); }
    }

    /// <summary>
    /// This stub has no explicit conversions to or from ulong for UGCHandle_t, UGCUpdateHandle_t or
    /// the controller handles, unlike Steamworks.NET, so code using it must go through the
    /// constructor and the m_ field.
    /// </summary>
    public struct UGCHandle_t : IEquatable<UGCHandle_t>
    {
        public static readonly UGCHandle_t Invalid = new UGCHandle_t(0xffffffffffffffff);
        public ulong m_UGCHandle;

        public UGCHandle_t(ulong value)
        {
            m_UGCHandle = value;
        }

        public static bool operator ==(UGCHandle_t x, UGCHandle_t y) { return x.m_UGCHandle == y.m_UGCHandle; }
        public static bool operator !=(UGCHandle_t x, UGCHandle_t y) { return !(x == y); }
        public override bool Equals(object other) { return other is UGCHandle_t && this == (UGCHandle_t)other; }
        public bool Equals(UGCHandle_t other) { return m_UGCHandle == other.m_UGCHandle; }
        public override int GetHashCode() { return m_UGCHandle.GetHashCode(); }
        public override string ToString() { return m_UGCHandle.ToString(); }
    }

    public struct UGCUpdateHandle_t : IEquatable<UGCUpdateHandle_t>
    {
        public static readonly UGCUpdateHandle_t Invalid = new UGCUpdateHandle_t(0xffffffffffffffff);
        public ulong m_UGCUpdateHandle;

        public UGCUpdateHandle_t(ulong value)
        {
            m_UGCUpdateHandle = value;
        }

        public static bool operator ==(UGCUpdateHandle_t x, UGCUpdateHandle_t y) { return x.m_UGCUpdateHandle == y.m_UGCUpdateHandle; }
        public static bool operator !=(UGCUpdateHandle_t x, UGCUpdateHandle_t y) { return !(x == y); }
        public override bool Equals(object other) { return other is UGCUpdateHandle_t && this == (UGCUpdateHandle_t)other; }
        public bool Equals(UGCUpdateHandle_t other) { return m_UGCUpdateHandle == other.m_UGCUpdateHandle; }
        public override int GetHashCode() { return m_UGCUpdateHandle.GetHashCode(); }
        public override string ToString() { return m_UGCUpdateHandle.ToString(); }
    }

    /// <summary>
    /// The controller handles do not override ToString in this stub, so they print their type name
    /// rather than the number as Steamworks.NET's do.
    /// </summary>
    public struct ControllerHandle_t : IEquatable<ControllerHandle_t>
    {
        public ulong m_ControllerHandle;

        public ControllerHandle_t(ulong value)
        {
            m_ControllerHandle = value;
        }

        public static bool operator ==(ControllerHandle_t x, ControllerHandle_t y) { return x.m_ControllerHandle == y.m_ControllerHandle; }
        public static bool operator !=(ControllerHandle_t x, ControllerHandle_t y) { return !(x == y); }
        public override bool Equals(object other) { return other is ControllerHandle_t && this == (ControllerHandle_t)other; }
        public bool Equals(ControllerHandle_t other) { return m_ControllerHandle == other.m_ControllerHandle; }
        public override int GetHashCode() { return m_ControllerHandle.GetHashCode(); }
    }

    public struct ControllerActionSetHandle_t : IEquatable<ControllerActionSetHandle_t>
    {
        public ulong m_ControllerActionSetHandle;

        public ControllerActionSetHandle_t(ulong value)
        {
            m_ControllerActionSetHandle = value;
        }

        public static bool operator ==(ControllerActionSetHandle_t x, ControllerActionSetHandle_t y) { return x.m_ControllerActionSetHandle == y.m_ControllerActionSetHandle; }
        public static bool operator !=(ControllerActionSetHandle_t x, ControllerActionSetHandle_t y) { return !(x == y); }
        public override bool Equals(object other) { return other is ControllerActionSetHandle_t && this == (ControllerActionSetHandle_t)other; }
        public bool Equals(ControllerActionSetHandle_t other) { return m_ControllerActionSetHandle == other.m_ControllerActionSetHandle; }
        public override int GetHashCode() { return m_ControllerActionSetHandle.GetHashCode(); }
    }

    public struct ControllerDigitalActionHandle_t : IEquatable<ControllerDigitalActionHandle_t>
    {
        public ulong m_ControllerDigitalActionHandle;

        public ControllerDigitalActionHandle_t(ulong value)
        {
            m_ControllerDigitalActionHandle = value;
        }

        public static bool operator ==(ControllerDigitalActionHandle_t x, ControllerDigitalActionHandle_t y) { return x.m_ControllerDigitalActionHandle == y.m_ControllerDigitalActionHandle; }
        public static bool operator !=(ControllerDigitalActionHandle_t x, ControllerDigitalActionHandle_t y) { return !(x == y); }
        public override bool Equals(object other) { return other is ControllerDigitalActionHandle_t && this == (ControllerDigitalActionHandle_t)other; }
        public bool Equals(ControllerDigitalActionHandle_t other) { return m_ControllerDigitalActionHandle == other.m_ControllerDigitalActionHandle; }
        public override int GetHashCode() { return m_ControllerDigitalActionHandle.GetHashCode(); }
    }

    public struct ControllerAnalogActionHandle_t : IEquatable<ControllerAnalogActionHandle_t>
    {
        public ulong m_ControllerAnalogActionHandle;

        public ControllerAnalogActionHandle_t(ulong value)
        {
            m_ControllerAnalogActionHandle = value;
        }

        public static bool operator ==(ControllerAnalogActionHandle_t x, ControllerAnalogActionHandle_t y) { return x.m_ControllerAnalogActionHandle == y.m_ControllerAnalogActionHandle; }
        public static bool operator !=(ControllerAnalogActionHandle_t x, ControllerAnalogActionHandle_t y) { return !(x == y); }
        public override bool Equals(object other) { return other is ControllerAnalogActionHandle_t && this == (ControllerAnalogActionHandle_t)other; }
        public bool Equals(ControllerAnalogActionHandle_t other) { return m_ControllerAnalogActionHandle == other.m_ControllerAnalogActionHandle; }
        public override int GetHashCode() { return m_ControllerAnalogActionHandle.GetHashCode(); }
    }

    public struct ControllerAnalogActionData_t
    {
        public EControllerSourceMode eMode;
        public float x;
        public float y;
        public byte bActive;
    }

    public struct ControllerDigitalActionData_t
    {
        public byte bState;
        public byte bActive;
    }
}
