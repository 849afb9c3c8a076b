/*
 * Wraps a recognition record held in the inherited row dr: its date, who, name, description, type,
 * goal, creator, notes and documents, plus two spare text, number and date fields each. GetFields,
 * GetFieldInfo, GetVal and SetVal expose the columns by string name on top of the typed
 * properties. Each property setter writes into dr only when a row exists and records the change
 * with AddChanged. Load and Update go through MproAppEx.Database and then clear changed, so a row
 * must be loaded or created before edits take effect.
 */
using System;
using System.Collections;
using System.Data.SqlClient;

namespace TelvoNia
{
	public class MproRecognition : MproItem
	{
    /// <summary>
    /// Sets the item type to Recognition; no row exists yet, so every getter returns its default.
    /// </summary>
    public MproRecognition( MproAppEx_ a )
		{
			dataType = MproDataType.Recognition;
      MproAppEx = a;
		}

    #region Override

    /// <summary>
    /// Inserts under an empty Guid id, and no audit entry is written on this path.
    /// </summary>
    public override void Create() { MproAppEx.Database.InsertItem( this, Guid.Empty ); }

    /// <summary>
    /// Load-or-create: an existing guid is loaded, and otherwise a row is inserted under that guid.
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
    /// The usernum fields are Decimal, the date fields Date, and type, goal and creator GUID; any
    /// other name is handed to the base.
    /// </summary>
    public override FieldInfo GetFieldInfo( string name )
    {
      switch( name )
      {
      case "date":
        return new FieldInfo( FieldInfo.FieldDataType.Date, "date" );
      case "who":
        return new FieldInfo( FieldInfo.FieldDataType.String, "who" );
      case "name":
        return new FieldInfo( FieldInfo.FieldDataType.String, "name" );
      case "description":
        return new FieldInfo( FieldInfo.FieldDataType.String, "description" );
      case "usertext1":
        return new FieldInfo( FieldInfo.FieldDataType.String, "usertext1" );
      case "usertext2":
        return new FieldInfo( FieldInfo.FieldDataType.String, "usertext2" );
      case "usernum1":
        return new FieldInfo( FieldInfo.FieldDataType.Decimal, "usernum1" );
      case "usernum2":
        return new FieldInfo( FieldInfo.FieldDataType.Decimal, "usernum2" );
      case "userdate1":
        return new FieldInfo( FieldInfo.FieldDataType.Date, "userdate1" );
      case "userdate2":
        return new FieldInfo( FieldInfo.FieldDataType.Date, "userdate2" );
      case "type":
        return new FieldInfo( FieldInfo.FieldDataType.GUID, "type" );
      case "goal":
        return new FieldInfo( FieldInfo.FieldDataType.GUID, "goal" );
      case "creator":
        return new FieldInfo( FieldInfo.FieldDataType.GUID, "creator" );
      case "documents":
        return new FieldInfo( FieldInfo.FieldDataType.String, "documents" );
      case "notes":
        return new FieldInfo( FieldInfo.FieldDataType.String, "notes" );
      case "xdata":
        return new FieldInfo( FieldInfo.FieldDataType.String, "xdata" );
      }

      return base.GetFieldInfo ( name );
    }

    /// <summary>
    /// The order here differs from GetFieldInfo's case order, which does not matter because that
    /// lookup is by name; every name needs a case in GetFieldInfo, GetVal and SetVal.
    /// </summary>
    public override System.Collections.ArrayList GetFields()
    {
      ArrayList a = new ArrayList();

      a.Add( "date" );
      a.Add( "who" );
      a.Add( "name" );
      a.Add( "description" );
      a.Add( "usertext1" );
      a.Add( "usertext2" );
      a.Add( "userdate1" );
      a.Add( "userdate2" );
      a.Add( "usernum1" );
      a.Add( "usernum2" );
      a.Add( "type" );
      a.Add( "goal" );
      a.Add( "creator" );
      a.Add( "notes" );
      a.Add( "documents" );
      a.Add( "xdata" );

      return a;
    }

    /// <summary>
    /// Returns boxed property values with their defaults applied, and null for a name not listed.
    /// </summary>
    public override object GetVal(string name)
    {
      switch( name )
      {
      case "date":
        return Date;
      case "who":
        return Who;
      case "name":
        return Name;
      case "description":
        return Description;
      case "userdate1":
        return UserDate1;
      case "userdate2":
        return UserDate2;
      case "usertext1":
        return UserText1;
      case "usertext2":
        return UserText2;
      case "usernum1":
        return UserNum1;
      case "usernum2":
        return UserNum2;
      case "type":
        return Type;
      case "goal":
        return Goal;
      case "creator":
        return Creator;
      case "notes":
        return Notes;
      case "documents":
        return Documents;
      case "xdata":
        return XData;
      }

      return null;
    }

    public override void Load( System.Guid guid )
    {
      MproAppEx.Database.LoadItem( this, guid );
      changed.Clear();
    }

    /// <summary>
    /// Each case unboxes to the exact type, so usernum values must be boxed decimals (a boxed
    /// double or int throws InvalidCastException); unknown names are ignored.
    /// </summary>
    public override void SetVal( string name, object val )
    {
      switch( name )
      {
      case "date":
        Date = (System.DateTime)val;
        break;
      case "who":
        Who = (System.String)val;
        break;
      case "name":
        Name = (System.String)val;
        break;
      case "description":
        Description = (System.String)val;
        break;
      case "type":
        Type = (Guid)val;
        break;
      case "goal":
        Goal = (System.Guid)val;
        break;
      case "creator":
        Creator = (System.Guid)val;
        break;
      case "userdate1":
        UserDate1 = (System.DateTime)val;
        break;
      case "userdate2":
        UserDate2 = (System.DateTime)val;
        break;
      case "usertext1":
        UserText1 = (System.String)val;
        break;
      case "usertext2":
        UserText2 = (System.String)val;
        break;
      case "usernum1":
        UserNum1 = (decimal)val;
        break;
      case "usernum2":
        UserNum2 = (decimal)val;
        break;
      case "notes":
        Notes = (System.String)val;
        break;
      case "documents":
        Documents = (System.String)val;
        break;
      case "xdata":
        XData = (System.String)val;
        break;
      }
    }

    /// <summary>
    /// Empties changed after UpdateItem, so later setters record into a fresh list.
    /// </summary>
    public override void Update()
    {
      MproAppEx.Database.UpdateItem( this );
      changed.Clear();
    }

    #endregion

    #region Properties

    /// <summary>
    /// No row or a DBNull column reads as Guid.Empty.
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
          dr["goal"] = value;
          AddChanged( FieldInfo.FieldDataType.GUID, "goal" );
        }
      }
    }

    /// <summary>
    /// Reads as an empty string without a row; the setters of all these properties do nothing until
    /// a row is present.
    /// </summary>
    public string Name
    {
      get 
      { 
        if( dr == null ) return ""; else return (string)dr["name"]; 
      }
      set 
      {
        if( dr != null )
        {
          dr["name"] = value;
          AddChanged( FieldInfo.FieldDataType.String, "name" );
        }
      }
    }

    /// <summary>
    /// With no row this defaults to the login user's Guid text followed by a comma; for example, id
    /// g becomes g's text plus ','.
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
    /// Defaults to the login user's Guid when no row is loaded.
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
    /// Held as a Guid, unlike the string Type of the generic record; it is Guid.Empty when no row
    /// is loaded.
    /// </summary>
    public System.Guid Type
    {
      get 
      { 
        if( dr == null )
        {
          return Guid.Empty;
        }
        else return (System.Guid)dr["type"]; 
      }
      set 
      {
        if( dr != null )
        {
          dr["type"] = value;
          AddChanged( FieldInfo.FieldDataType.GUID, "type" );
        }
      }
    }

    public string Description
    {
      get 
      { 
        if( dr == null ) return ""; else return (string)dr["description"]; 
      }
      set 
      {
        if( dr != null )
        {
          dr["description"] = value;
          AddChanged( FieldInfo.FieldDataType.String, "description" );
        }
      }
    }

    public string UserText1
    {
      get 
      { 
        if( dr == null ) return ""; else return (string)dr["usertext1"]; 
      }
      set 
      {
        if( dr != null )
        {
          dr["usertext1"] = value;
          AddChanged( FieldInfo.FieldDataType.String, "usertext1" );
        }
      }
    }

    public string UserText2
    {
      get 
      { 
        if( dr == null ) return ""; else return (string)dr["usertext2"]; 
      }
      set 
      {
        if( dr != null )
        {
          dr["usertext2"] = value;
          AddChanged( FieldInfo.FieldDataType.String, "usertext2" );
        }
      }
    }

    /// <summary>
    /// Stored through MproAppEx_.ToUniversalTime and read through MproAppEx_.ToLocalTime, so a
    /// value that is set and read back passes through both conversions; no row or a DBNull column
    /// yields the fixed default built here. UserDate1 and UserDate2 follow the same pattern.
    /// </summary>
    public DateTime Date
    {
      get 
      { 
        if( dr == null ) return new DateTime( 1899, 1, 1 ); else 
        {
          if( dr["date"] == DBNull.Value ) return new DateTime( 1899, 1, 1 ); else
            return MproAppEx_.ToLocalTime( (System.DateTime)dr["date"] );
        }
      }
      set 
      {
        if( dr != null )
        {
          dr["date"] = MproAppEx_.ToUniversalTime( value );
          AddChanged( FieldInfo.FieldDataType.Date, "date" );
        }
      }
    }

    public DateTime UserDate1
    {
      get 
      { 
        if( dr == null ) return new DateTime( 1899, 1, 1 ); else 
        {
          if( dr["userdate1"] == DBNull.Value ) return new DateTime( 1899, 1, 1 ); else
            return MproAppEx_.ToLocalTime( (System.DateTime)dr["userdate1"] );
        }
      }
      set 
      {
        if( dr != null )
        {
          dr["userdate1"] = MproAppEx_.ToUniversalTime( value );
          AddChanged( FieldInfo.FieldDataType.Date, "userdate1" );
        }
      }
    }

    public DateTime UserDate2
    {
      get 
      { 
        if( dr == null ) return new DateTime( 1899, 1, 1 ); else 
        {
          if( dr["userdate2"] == DBNull.Value ) return new DateTime( 1899, 1, 1 ); else
            return MproAppEx_.ToLocalTime( (System.DateTime)dr["userdate2"] );
        }
      }
      set 
      {
        if( dr != null )
        {
          dr["userdate2"] = MproAppEx_.ToUniversalTime( value );
          AddChanged( FieldInfo.FieldDataType.Date, "userdate2" );
        }
      }
    }

    /// <summary>
    /// No row or a DBNull column reads as zero, and the setter stores the decimal as given;
    /// UserNum2 behaves the same way.
    /// </summary>
    public decimal UserNum1
    {
      get 
      { 
        if( dr == null ) return new decimal( 0 ); else 
        {
          if( dr["usernum1"] == DBNull.Value ) return new decimal( 0 ); else
            return (decimal)dr["usernum1"];
        }
      }
      set 
      {
        if( dr != null )
        {
          dr["usernum1"] = value;
          AddChanged( FieldInfo.FieldDataType.Decimal, "usernum1" );
        }
      }
    }

    public decimal UserNum2
    {
      get 
      { 
        if( dr == null ) return new decimal( 0 ); else 
        {
          if( dr["usernum2"] == DBNull.Value ) return new decimal( 0 ); else
            return (decimal)dr["usernum2"];
        }
      }
      set 
      {
        if( dr != null )
        {
          dr["usernum2"] = value;
          AddChanged( FieldInfo.FieldDataType.Decimal, "usernum2" );
        }
      }
    }

    #endregion
  }
}
