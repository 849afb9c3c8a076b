/*
 * Describes one record field by its name, storage type and roll type, and serializes itself
 * through ISerializable with both enums written as their member names.
 */
using System;

namespace TelvoNia
{
	[Serializable]
	public class FieldInfo : System.Runtime.Serialization.ISerializable
	{
    public enum FieldDataType
    {
      String,
      Decimal,
      Int,
      Date,
      GUID,
      Bool,
      Long,
      ByteArray
    };
    
    public enum FieldRollType
    {
      None,
      Index,
      StartDate,
      DueDate,
      Number,
      RollDown,
      Weighted,
      RollupFlag,
      Cumulative,
      Score
    };

    FieldDataType ftype;
    string fname;
    FieldRollType rollType;

    /// <summary>
    /// This two-argument form sets the roll type to None.
    /// </summary>
    public FieldInfo( FieldDataType type, string name )
		{
      ftype = type;
      fname = name;

      rollType = FieldRollType.None;
		}

    public FieldInfo( FieldDataType type, string name, FieldRollType rType )
    {
      ftype = type;
      fname = name;
      rollType = rType;
    }

    #region ISerializable implementation
    /// <summary>
    /// Parses the enum names back, so renaming a member of either enum stops previously saved data
    /// from reading, while reordering members does not; an unknown name makes Enum.Parse throw.
    /// </summary>
    public FieldInfo( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context )
    {
      ftype = (FieldDataType)Enum.Parse( typeof( FieldDataType ), info.GetString( "FieldType" ) );
      fname = info.GetString( "FieldName" ); 

      rollType = (FieldRollType)Enum.Parse( typeof( FieldRollType ), info.GetString( "RollType" ) );
    }
    #endregion
    #region Properties

    public FieldDataType FieldType
    {
      get	{	return ftype;	}
    }

    public FieldRollType RollType
    {
      get	{	return rollType; }
    }

    public string FieldName
    {
      get	{	return fname;	}
    }

    #endregion

    /// <summary>
    /// These keys must match the ones read in the serialization constructor.
    /// </summary>
    public void GetObjectData( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context )
    {
      info.AddValue( "FieldName", fname );
      info.AddValue( "RollType", rollType.ToString() );
      info.AddValue( "FieldType", ftype.ToString() );
    }
  }
}
