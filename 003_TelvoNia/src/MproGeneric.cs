/*
 * Wraps a free-form generic record that is identified by type and tag strings and carries a text
 * payload (XData) and a byte payload (BData). Find looks a record up by type and tag and loads it.
 * The other members follow the row-backed pattern: setters are ignored until a row exists, and
 * Load and Update clear changed.
 */
using System;
using System.Collections;
using System.Data.SqlClient;

namespace TelvoNia
{
	public class MproGeneric : MproItem
	{
    public MproGeneric( MproAppEx_ a )
		{
			dataType = MproDataType.Generic;
      MproAppEx = a;
		}

    #region Methods

    /// <summary>
    /// Asks the database for a record matching type and tag; Guid.Empty means no match and leaves
    /// the object untouched, otherwise the record is loaded and true is returned.
    /// </summary>
    public bool Find( string type, string tag )
    {
      bool found = false;

      System.Guid g = MproAppEx.Database.FindGeneric( type, tag );
      if( g != System.Guid.Empty )
      {
        Load( g );
        found = true;
      }

      return found;
    }

    #endregion

    #region Override

    /// <summary>
    /// Inserts under an empty Guid id and, unlike the alert record, writes no audit entry.
    /// </summary>
    public override void Create() { MproAppEx.Database.InsertItem( this, Guid.Empty ); }

    /// <summary>
    /// Loads instead of inserting when guid already exists, so repeating the call with the same id
    /// does not insert a second row.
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

    public override FieldInfo GetFieldInfo( string name )
    {
      switch( name )
      {
      case "xdata":
        return new FieldInfo( FieldInfo.FieldDataType.String, "xdata" );
      case "bdata":
        return new FieldInfo( FieldInfo.FieldDataType.ByteArray, "bdata" );
      case "tag":
        return new FieldInfo( FieldInfo.FieldDataType.String, "tag" );
      case "type":
        return new FieldInfo( FieldInfo.FieldDataType.String, "type" );
      }

      return base.GetFieldInfo ( name );
    }

    public override System.Collections.ArrayList GetFields()
    {
      ArrayList a = new ArrayList();

      a.Add( "xdata" );
      a.Add( "bdata" );
      a.Add( "tag" );
      a.Add( "type" );

      return a;
    }

		public override object GetVal(string name)
		{
      switch( name )
      {
      case "xdata":
        return XData;
      case "bdata":
        return BData;
      case "tag":
        return Tag;
      case "type":
        return Type;
      }

			return null;
		}

    public override void Load( System.Guid guid )
    {
      MproAppEx.Database.LoadItem( this, guid );
      changed.Clear();
    }

		/// <summary>
		/// Names other than these four are ignored, and each value must already be the exact
		/// property type.
		/// </summary>
		public override void SetVal(string name, object val)
		{
      switch( name )
      {
      case "xdata":
        XData = (System.String)val;
        break;
      case "bdata":
        BData = (byte[])val;
        break;
      case "tag":
        Tag = (System.String)val;
        break;
      case "type":
        Type = (System.String)val;
        break;
      }
		}

    public override void Update()
    {
      MproAppEx.Database.UpdateItem( this );
      changed.Clear();
    }

    #endregion

    #region Properties

    /// <summary>
    /// With no row the getter returns a new one-byte zero array, not null.
    /// </summary>
    public byte[] BData
    {
      get
      {
        if( dr == null )
        {
          byte[] a = new byte[1];

          return a;
        }
        else return (byte[])dr["bdata"]; 
      }
      set 
      {
        if( dr != null )
        {
          dr["bdata"] = value;
          AddChanged( FieldInfo.FieldDataType.ByteArray, "bdata" );
        }
      }
    }

    /// <summary>
    /// Tag and Type read as empty strings when there is no row; Find matches records on these two
    /// values.
    /// </summary>
    public string Tag
    {
      get 
      { 
        if( dr == null ) return ""; else return (string)dr["tag"]; 
      }
      set 
      {
        if( dr != null )
        {
          dr["tag"] = value;
          AddChanged( FieldInfo.FieldDataType.String, "tag" );
        }
      }
    }

    public string Type
    {
      get 
      { 
        if( dr == null ) return ""; else return (string)dr["type"]; 
      }
      set 
      {
        if( dr != null )
        {
          dr["type"] = value;
          AddChanged( FieldInfo.FieldDataType.String, "type" );
        }
      }
    }

    #endregion
  }
}
