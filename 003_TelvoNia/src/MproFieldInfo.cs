/*
 * Describes one data field for grid display: its name, caption, column width and position, numeric
 * formatting flags, and a field type with an optional list id. Instances come either from a name
 * and caption or from a field's XML definition. In the XML case the type attribute selects a
 * MproFieldType, and for calc fields the loaded calc field's data type does. CompareTo orders
 * fields by caption or by index, and GetObjectData with the matching constructor serializes every
 * setting except the XML node.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace TelvoNia
{
	[Serializable()]
	public class MproFieldInfo : System.IComparable, ISerializable
	{
		private string name="",caption="";
		private int index=0;
		private int width=50;
		private System.Xml.XmlNode xfield=null;
		private bool sortByCaption = true;
		private bool formatAsNumber = false;
		private bool isFixed = false;
		private bool rightJustify = false;
		private int decimalPlaces = 0;
		private bool isCurrency = false;
		private bool isPercent = false;
		private MproFieldType fieldType=MproFieldType.DFT_NONE;
		private Guid list=Guid.Empty;
		private bool scrollLock = false;

		public bool ScrollLock
		{
			get { return scrollLock;}
			set { scrollLock=value;}
		}

		public bool FormatAsNumber
		{
			get { return formatAsNumber;}
			set { formatAsNumber=value;}
		}

		public bool IsFixed
		{
			get { return isFixed;}
			set { isFixed=value;}
		}

		public bool RightJustify
		{
			get { return rightJustify;}
			set { rightJustify=value;}
		}

		public int DecimalPlaces
		{
			get { return decimalPlaces;}
			set { decimalPlaces=value;}
		}

		public bool IsCurrency
		{
			get { return isCurrency;}
			// Currency and percent exclude each other: setting one true clears the other, while
			// setting it false leaves the other unchanged.
			set { isCurrency=value;if(isCurrency){isPercent=false;}}
		}

		public bool IsPercent
		{
			get { return isPercent;}
			set { isPercent=value;if(isPercent){isCurrency=false;}}
		}

		public MproFieldType FieldType
		{
			get {return fieldType;}
		}

		public Guid List
		{
			get {return list;}
		}

		public MproFieldInfo(string n,string c)
		{
			name=n;
			caption=c;
		}

		/// <summary>
		/// Creates field info from the XML definition of a field.
		/// </summary>
		public MproFieldInfo(XmlNode xfld,TelvoNia db)
		{
			// The node must carry a name attribute, a caption child element and a type attribute;
			// a type not listed below leaves fieldType at DFT_NONE.
			xfield=xfld;
			name=xfld.Attributes["name"].Value;
			caption=xfld.SelectSingleNode("caption").InnerText;

			switch(xfld.Attributes["type"].Value)
			{
				case "calc":
					try
					{
						// For a calc field the type comes from the stored calc field's data type:
						// Date maps to DFT_DATE, Duration to DFT_INTERVAL, and Int and Decimal
						// both to DFT_REAL; any other data type, or any exception while loading,
						// leaves DFT_NONE.
						MproCalcField c=new MproCalcField(db.MproAppEx);
						c.Load(new Guid(xfld.Attributes["guid"].Value));

						switch(c.FieldDataType)
						{
							case MproCalcField.CalcFieldDataType.Date:
								fieldType=MproFieldType.DFT_DATE;
								break;
							case MproCalcField.CalcFieldDataType.Duration:
								fieldType=MproFieldType.DFT_INTERVAL;
								break;
							case MproCalcField.CalcFieldDataType.Int:
							case MproCalcField.CalcFieldDataType.Decimal:
								fieldType=MproFieldType.DFT_REAL;
								break;
						}
					}
					catch
					{}
					break;
				case "list":
					fieldType=MproFieldType.DFT_CHOICE;
					// The list attribute holds an integer list number that the database turns into
					// the list's Guid.
					list=db.GetListGuid(Convert.ToInt32(xfld.Attributes["list"].Value));
					break;
				case "text":
				case "longtext":
					fieldType=MproFieldType.DFT_VSTRING;
					break;
				case "datetime":
					fieldType=MproFieldType.DFT_DATE;
					break;
				case "percent":
				case "decimal":
					fieldType=MproFieldType.DFT_REAL;
					break;
				case "score":
					fieldType=MproFieldType.DFT_SCORE;
					break;
				case "who":
					fieldType=MproFieldType.DFT_ARRAY;
					break;
				case "bool":
					fieldType=MproFieldType.DFT_BOOL;
					break;
				case "duration":
					fieldType=MproFieldType.DFT_INTERVAL;
					break;
				case "whoid":
				case "goalid":
				case "whosource":
					fieldType=MproFieldType.DFT_ID;
					break;
				case "strategicid":
					fieldType=MproFieldType.DFT_STRATEGICID;
					break;
			}
		}

        public MproFieldInfo(SerializationInfo info, StreamingContext context)
        {
            name=info.GetString("name");
			caption=info.GetString("caption");
			index=info.GetInt32("index");
			width=info.GetInt32("width");
			sortByCaption = info.GetBoolean("sortByCaption");
			formatAsNumber = info.GetBoolean("formatAsNumber");
			isFixed = info.GetBoolean("isFixed");
			rightJustify = info.GetBoolean("rightJustify");
			decimalPlaces = info.GetInt32("decimalPlaces");
			isCurrency = info.GetBoolean("isCurrency");
			isPercent = info.GetBoolean("isPercent");
			// fieldType and list were written as strings, so they are parsed back by enum member
			// name and Guid text; xfield is not part of the stream and stays null.
			fieldType = (MproFieldType)Enum.Parse(typeof(MproFieldType),info.GetString("fieldType"));
			list = new Guid(info.GetString("list"));
			scrollLock=info.GetBoolean("scrollLock");
        }

		public int Width
		{
			get {return width;}
			set {width=value;}
		}

		public int Index
		{
			get {return index;}
			set {index=value;}
		}

		public bool SortByCaption
		{
			set {sortByCaption=value;}
		}

		public string Name
		{
			get {return name;}
		}

		public string Caption
		{
			get {return caption;}
			set {caption=value;}
		}

		public int CompareTo(object obj)
		{
			MproFieldInfo o=obj as MproFieldInfo;
			// Uses only this instance's sortByCaption setting, which defaults to true; with it
			// off, index 2 against index 5 gives -1 and equal indexes give 0.
			if(sortByCaption)
				return caption.CompareTo(o.Caption);
			else
			{
				if(index>o.Index)
					return 1;
				else if(index==o.Index)
					return 0;
				else
					return -1;
			}
		}

        /// <summary>
        /// The keys here must match those read by the serialization constructor, so a new setting
        /// has to be written in both places.
        /// </summary>
        public void GetObjectData(SerializationInfo info,StreamingContext context)
        {
			info.AddValue("name",name);
			info.AddValue("caption",caption);
			info.AddValue("index",index);
			info.AddValue("width",width);
			info.AddValue("sortByCaption",sortByCaption);
			info.AddValue("formatAsNumber",formatAsNumber);
			info.AddValue("isFixed",isFixed);
			info.AddValue("rightJustify",rightJustify);
			info.AddValue("decimalPlaces",decimalPlaces);
			info.AddValue("isCurrency",isCurrency);
			info.AddValue("isPercent",isPercent);
			info.AddValue("fieldType",fieldType.ToString());
			info.AddValue("list",list.ToString());
			info.AddValue("scrollLock",scrollLock);
        }

	}
}
