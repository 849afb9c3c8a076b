/*
 * Wraps one alert record held in the inherited data row dr, and exposes its notification settings
 * (channels, goal, recipients, filter, sound) as typed properties and through the string-keyed
 * GetFields, GetFieldInfo, GetVal and SetVal. Property setters write into dr only when a row is
 * present, and they record each change with AddChanged. Load and Update hand the object to
 * MproAppEx.Database and then clear the change list, so a row must be loaded or created before
 * setters have any effect. LoadEx is a separate later step: it builds and loads the MproFilter
 * named by the Filter column, which FilterItem then exposes.
 */
using System;
using System.Collections;
using System.Data.SqlClient;

namespace TelvoNia
{
	public class MproAlert : MproItem
	{
        /// <summary>
        /// Only LoadEx assigns this, so it stays null until LoadEx runs with a non-empty Filter,
        /// and it is not rebuilt when Filter changes afterwards.
        /// </summary>
        MproFilter filter = null;

        /// <summary>
        /// Sets the item type to Alert and keeps the application context; no row is loaded here, so
        /// every getter returns its default until Load or Create runs.
        /// </summary>
        public MproAlert( MproAppEx_ a )
		{
			dataType = MproDataType.Alert;
      MproAppEx = a;
		}

    #region Methods

    /// <summary>
    /// Passes the item id, the Alert type, the goal currently read from Goal and the new goal to
    /// the database's SetGoal; the local goal column is not assigned here.
    /// </summary>
    private void SetGoal( System.Guid goal )
    {
      MproAppEx.Database.SetGoal( Id, MproDataType.Alert, Goal, goal ); 
		}

    /// <summary>
    /// Builds the filter only when Filter is non-empty, and discards any exception from building or
    /// loading it, so callers cannot rely on FilterItem being non-null afterwards.
    /// </summary>
    public void LoadEx()
    {
      if( Filter != Guid.Empty )
      {
        try
        {
          filter = new MproFilter( MproAppEx );
          filter.Load( Filter );
        }
        catch
        {
          filter = null;
        }
      }
    }

    #endregion

    #region Override

    /// <summary>
    /// Inserts under an empty Guid id and, when auditing is enabled, audits only the creator field,
    /// passed as a one-element list holding its FieldInfo.
    /// </summary>
    public override void Create() 
    { 
      MproAppEx.Database.InsertItem( this, Guid.Empty );

      if( MproAppEx.EnableAudit )
      {
        ArrayList a = new ArrayList();
        a.Add( GetFieldInfo( "creator" ) );

        MproAppEx.Database.AuditList( a, this );
      }
    }

    /// <summary>
    /// Acts as load-or-create: an existing guid is loaded rather than inserted, and neither path
    /// writes an audit entry, unlike the parameterless Create.
    /// </summary>
    public override void Create( System.Guid guid ) 
    { 
      if( Exists( guid ) )
      {
        Load( guid );
      }
      else
      {
        MproAppEx.Database.InsertItem( this, guid );
      }
    }

    /// <summary>
    /// alertdatatype and users are described as String because the enum properties store their
    /// names as text; any name not listed falls through to base.GetFieldInfo.
    /// </summary>
    public override FieldInfo GetFieldInfo( string name )
    {
      switch( name )
      {
      case "alertdatatype":
        return new FieldInfo( FieldInfo.FieldDataType.String, "alertdatatype" );
      case "active":
        return new FieldInfo( FieldInfo.FieldDataType.Bool, "active" );
      case "email":
        return new FieldInfo( FieldInfo.FieldDataType.Bool, "email" );
      case "sms":
        return new FieldInfo( FieldInfo.FieldDataType.Bool, "sms" );
      case "desktop":
        return new FieldInfo( FieldInfo.FieldDataType.Bool, "desktop" );
      case "audio":
        return new FieldInfo( FieldInfo.FieldDataType.Bool, "audio" );
      case "event":
        return new FieldInfo( FieldInfo.FieldDataType.Bool, "event" );
      case "fired":
        return new FieldInfo( FieldInfo.FieldDataType.Date, "fired" );
      case "goal":
        return new FieldInfo( FieldInfo.FieldDataType.GUID, "goal" );
      case "who":
        return new FieldInfo( FieldInfo.FieldDataType.String, "who" );
      case "users":
        return new FieldInfo( FieldInfo.FieldDataType.String, "users" );
      case "filter":
        return new FieldInfo( FieldInfo.FieldDataType.GUID, "filter" );
      case "wav":
        return new FieldInfo( FieldInfo.FieldDataType.String, "wav" );
      case "bwav":
        return new FieldInfo( FieldInfo.FieldDataType.ByteArray, "bwav" );
      case "creator":
        return new FieldInfo( FieldInfo.FieldDataType.GUID, "creator" );
      case "xdata":
        return new FieldInfo( FieldInfo.FieldDataType.String, "xdata" );
      }

      return base.GetFieldInfo ( name );
    }

    /// <summary>
    /// Every name here has a matching case in GetFieldInfo, GetVal and SetVal, so a new column must
    /// be added to all four.
    /// </summary>
    public override System.Collections.ArrayList GetFields()
    {
      ArrayList a = new ArrayList();

      a.Add( "alertdatatype" );
      a.Add( "active" );
      a.Add( "email" );
      a.Add( "sms" );
      a.Add( "desktop" );
      a.Add( "audio" );
      a.Add( "event" );
      a.Add( "fired" );
      a.Add( "goal" );
      a.Add( "who" );
      a.Add( "users" );
      a.Add( "filter" );
      a.Add( "wav" );
      a.Add( "bwav" );
      a.Add( "creator" );
      a.Add( "xdata" );

      return a;
    }

    /// <summary>
    /// Returns the property value boxed, with its defaults applied, so enums come back as enum
    /// values rather than their stored strings; an unknown name yields null instead of throwing.
    /// </summary>
    public override object GetVal(string name)
    {
      switch( name )
      {
      case "alertdatatype":
        return AlertDataType;
      case "active":
        return Active;
      case "email":
        return Email;
      case "sms":
        return SMS;
      case "desktop":
        return Desktop;
      case "audio":
        return Audio;
      case "event":
        return Event;
      case "fired":
        return Fired;
      case "goal":
        return Goal;
      case "who":
        return Who;
      case "users":
        return Users;
      case "filter":
        return Filter;
      case "wav":
        return Wav;
      case "bwav":
        return BWav;
      case "creator":
        return Creator;
      case "xdata":
        return XData;
      }

      return null;
    }

    /// <summary>
    /// Clears changed after filling the item, so values just read are not treated as pending edits.
    /// </summary>
    public override void Load( System.Guid guid )
    {
      MproAppEx.Database.LoadItem( this, guid );
      changed.Clear();
    }

		/// <summary>
		/// Unknown names are silently ignored. Each cast unboxes to the exact type, so val must
		/// already be that type; for example, a boxed int given for a Boolean field throws
		/// InvalidCastException.
		/// </summary>
		public override void SetVal(string name, object val)
		{
      switch( name )
      {
      case "alertdatatype":
        // Accepts either an enum name or an enum value; for example, the string Alert parses to
        // MproDataType.Alert, and a name not in the enum makes Enum.Parse throw.
        if( val.GetType() == typeof( System.String ) ) AlertDataType = (MproDataType)Enum.Parse( typeof( MproDataType ), (string)val ); else AlertDataType = (MproDataType)val;
        break;
      case "active":
        Active = (System.Boolean)val;
        break;
      case "email":
        Email = (System.Boolean)val;
        break;
      case "sms":
        SMS = (System.Boolean)val;
        break;
      case "desktop":
        Desktop = (System.Boolean)val;
        break;
      case "audio":
        Audio = (System.Boolean)val;
        break;
      case "event":
        Event = (System.Boolean)val;
        break;
      case "fired":
        Fired = (System.DateTime)val;
        break;
      case "goal":
        // Goal is not assigned directly: pending edits are first saved with Update, then SetGoal
        // forwards the old and new goal to the database.
        Update();
        SetGoal( (System.Guid)val );
        break;
      case "who":
        Who = (System.String)val;
        break;
      case "users":
        // Uses the same string-or-enum handling as alertdatatype, parsed against
        // MproAlertUserType.
        if( val.GetType() == typeof( System.String ) ) Users = (MproAlertUserType)Enum.Parse( typeof( MproAlertUserType ), (string)val ); else Users = (MproAlertUserType)val;
        break;
      case "filter":
        Filter = (System.Guid)val;
        break;
      case "wav":
        Wav = (System.String)val;
        break;
      case "bwav":
        BWav = (System.Byte[])val;
        break;
      case "creator":
        Creator = (System.Guid)val;
        break;
      case "xdata":
        XData = (System.String)val;
        break;
      }
		}

    /// <summary>
    /// Empties changed after UpdateItem, so setters called afterwards record their fields into a
    /// fresh list.
    /// </summary>
    public override void Update()
    {
      MproAppEx.Database.UpdateItem( this );
      changed.Clear();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Stored as the enum's name in a string column and parsed back on every read; with no row it
    /// reports Unknown.
    /// </summary>
    public MproDataType AlertDataType
    {
      get
      {
        if( dr == null )
        {
          return MproDataType.Unknown;
        }
        else
        {
          return (MproDataType)Enum.Parse( typeof( MproDataType ), (string)dr["alertdatatype"] );
        }
      }
      set
      {
        if( dr != null )
        {
          dr["alertdatatype"] = value.ToString();
          AddChanged( FieldInfo.FieldDataType.String, "alertdatatype" );
        }
      }
    }

    /// <summary>
    /// With no row, or with a DBNull column, this reads as false; otherwise the value goes through
    /// Convert.ToBoolean. Email, SMS, Desktop, Audio and Event use the same pattern.
    /// </summary>
    public System.Boolean Active
    {
      get 
      { 
        if( dr == null ) return false; else
        {
          if( dr["active"] == DBNull.Value ) return false; else return Convert.ToBoolean( dr["active"] );
        }
      }
      // Setters do nothing without a row, so assignments made before Load or Create are lost; with
      // a row they write the column and record the field and its type through AddChanged.
      set 
      {
        if( dr != null )
        {
          dr["active"] = value;
          AddChanged( FieldInfo.FieldDataType.Bool, "active" );
        }
      }
    }

    public System.Boolean Email
    {
      get
      { 
        if( dr == null ) return false; else
        {
          if( dr["email"] == DBNull.Value ) return false; else return Convert.ToBoolean( dr["email"] );
        }
      }
      set 
      {
        if( dr != null )
        {
          dr["email"] = value;
          AddChanged( FieldInfo.FieldDataType.Bool, "email" );
        }
      }
    }

    public System.Boolean SMS
    {
      get
      { 
        if( dr == null ) return false; else
        {
          if( dr["sms"] == DBNull.Value ) return false; else return Convert.ToBoolean( dr["sms"] );
        }
      }
      set 
      {
        if( dr != null )
        {
          dr["sms"] = value;
          AddChanged( FieldInfo.FieldDataType.Bool, "sms" );
        }
      }
    }

    public System.Boolean Desktop
    {
      get
      { 
        if( dr == null ) return false; else
        {
          if( dr["desktop"] == DBNull.Value ) return false; else return Convert.ToBoolean( dr["desktop"] );
        }
      }
      set 
      {
        if( dr != null )
        {
          dr["desktop"] = value;
          AddChanged( FieldInfo.FieldDataType.Bool, "desktop" );
        }
      }
    }

    public System.Boolean Audio
    {
      get
      { 
        if( dr == null ) return false; else
        {
          if( dr["audio"] == DBNull.Value ) return false; else return Convert.ToBoolean( dr["audio"] );
      	}
      }
      set 
      {
        if( dr != null )
        {
          dr["audio"] = value;
          AddChanged( FieldInfo.FieldDataType.Bool, "audio" );
        }
      }
    }

    public System.Boolean Event
    {
      get
      { 
        if( dr == null ) return false; else
        {
          if( dr["event"] == DBNull.Value ) return false; else return Convert.ToBoolean( dr["event"] );
        }
      }
      set 
      {
        if( dr != null )
        {
          dr["event"] = value;
          AddChanged( FieldInfo.FieldDataType.Bool, "event" );
        }
      }
    }

    /// <summary>
    /// The setter passes the value through MproAppEx_.ToUniversalTime before storing it, and the
    /// getter passes it through MproAppEx_.ToLocalTime; with no row or a DBNull column the getter
    /// returns the fixed default built here.
    /// </summary>
    public System.DateTime Fired
    {
      get 
      { 
        if( dr == null ) return new DateTime( 1899, 1, 1 ); else 
        {
          if( dr["fired"] == DBNull.Value ) return new DateTime( 1899, 1, 1 ); else
            return MproAppEx_.ToLocalTime( (System.DateTime)dr["fired"] );
        }
      }
      set 
      {
        if( dr != null )
        {
          dr["fired"] = MproAppEx_.ToUniversalTime( value );
          AddChanged( FieldInfo.FieldDataType.Date, "fired" );
        }
      }
    }

    /// <summary>
    /// A DBNull column reads as Guid.Empty. This setter moves the alert through SetGoal, as SetVal
    /// with goal does, and then keeps the new goal in the row.
    /// </summary>
    public System.Guid Goal
		{
			get 
			{
        if( dr == null ) return Guid.Empty; else
        {
          if( dr["goal"] == DBNull.Value ) return Guid.Empty; else return (System.Guid)dr["goal"];
        }
			}
			set 
			{
        if( dr != null )
        {
          SetGoal( value );
          dr["goal"] = value;
        }
			}
		}

    /// <summary>
    /// With no row the default is the login user's Guid text plus a trailing comma; for example, an
    /// id g gives g's text followed by ','.
    /// </summary>
    public System.String Who
    {
      get 
      { 
        if( dr == null ) 
        {
          return MproAppEx.LoginUser.ToString() + ",";
        }
        else return (System.String)dr["who"]; 
      }
      set 
      {
        if( dr != null )
        {
          dr["who"] = value;
          AddChanged( FieldInfo.FieldDataType.String, "who" );
        }
      }
    }

    /// <summary>
    /// Stored by enum name in the same way as AlertDataType; with no row it reports AllUsers.
    /// </summary>
    public MproAlertUserType Users
    {
      get
      {
        if( dr == null )
        {
          return MproAlertUserType.AllUsers;
        }
        else
        {
          return (MproAlertUserType)Enum.Parse( typeof( MproAlertUserType ), (string)dr["users"] );
        }
      }
      set
      {
        if( dr != null )
        {
          dr["users"] = value.ToString();
          AddChanged( FieldInfo.FieldDataType.String, "users" );
        }
      }
    }

    /// <summary>
    /// Names the filter that LoadEx loads; changing it does not refresh FilterItem until LoadEx is
    /// called again.
    /// </summary>
    public System.Guid Filter
    {
      get 
      { 
        if( dr == null ) return Guid.Empty; else return (System.Guid)dr["filter"]; 
      }
      set 
      {
        if( dr != null )
        {
          dr["filter"] = value;
          AddChanged( FieldInfo.FieldDataType.GUID, "filter" );
        }
      }
    }

    public System.String Wav
    {
      get 
      { 
        if( dr == null )
        {
          return "";
        }
        else return (System.String)dr["wav"]; 
      }
      set 
      {
        if( dr != null )
        {
          dr["wav"] = value;
          AddChanged( FieldInfo.FieldDataType.String, "wav" );
        }
      }
    }

    /// <summary>
    /// With no row the getter returns a fresh one-byte zero array rather than null.
    /// </summary>
    public System.Byte[] BWav
    {
      get 
      { 
        if( dr == null )
        {
          Byte[] a = new byte[1];

          return a;
        }
        else return (System.Byte[])dr["bwav"]; 
      }
      set 
      {
        if( dr != null )
        {
          dr["bwav"] = value;
          AddChanged( FieldInfo.FieldDataType.ByteArray, "bwav" );
        }
      }
    }

    /// <summary>
    /// With no row this defaults to the login user's Guid, the same id that Who's default embeds.
    /// </summary>
    public System.Guid Creator
    {
      get 
      { 
        if( dr == null )
        {
          return MproAppEx.LoginUser;
        }
        else return (System.Guid)dr["creator"]; 
      }
      set 
      {
        if( dr != null )
        {
          dr["creator"] = value;
          AddChanged( FieldInfo.FieldDataType.GUID, "creator" );
        }
      }
    }

    /// <summary>
    /// Read-only access to the filter built by LoadEx; it is null until LoadEx has loaded one.
    /// </summary>
    public MproFilter FilterItem
    {
      get { return filter; }
    }
    #endregion
  }
}
