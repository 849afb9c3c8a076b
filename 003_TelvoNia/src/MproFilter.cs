/*
 * Gives saved filters and named groups a field-by-name interface (GetFieldInfo, GetFields, GetVal,
 * SetVal) that the Database object uses to insert, load and update them, with each value held in
 * the data row dr and each write recorded through AddChanged. A filter stores its criteria as a
 * comma-separated list of criterion Guids in its "criteria" column. After Load or Update,
 * LoadCriteria turns that list into MproFilterCriteria objects, which GetFilterText joins into one
 * query text. RPNEnumerator walks a reverse-polish string one token at a time, yielding braced
 * operands and single-character operations.
 */
using System;
using System.Collections;
using System.Data;

namespace TelvoNia
{
	//--------------------------------------------------------
	/// <summary>
	/// Summary description for MProFilter.
	/// </summary>
    /// //===============================metdataloading===========================
    //
    //        METADATA_Filter (metaobj_dkis) | relates to defining layers: they should be able to combine the same searches that I had in my metadata loaders previously in order to load up layer data
    //        METADATA_FilterCriteria (metaobj_dkis foreign key)
    //          |__ each level of filter has criteria: "column name", "operator", "test value", and "AND/OR"
    //              generates: ((column[0]) == (12345) and  (column[1]) != (67890)) or (((column[0]) == (98765) and (column[1]) != (43210))
    //

	public class MproFilter : MproItem, IComparable, IDisposable
	{
		/// <summary>
		/// Holds the MproFilterCriteria objects built from the Criteria column, in column order.
		/// LoadCriteria clears and refills it, Criterias returns it, and GetFilterText and the copy
		/// constructor read it.
		/// </summary>
		ArrayList crits = new ArrayList();
		
		public MproFilter(MproAppEx_ a) 
		{
			dataType = MproDataType.Filter;
			this.MproAppEx = a;
		}

		/// <summary>
		/// Create comes first because the Title and Description setters write into dr with no null
		/// check. Each source criterion is copied, and its Id is appended to whatever Criteria
		/// holds after Create, so two copies give "id1,id2,". The trailing comma is harmless
		/// because LoadCriteria skips empty pieces. Update saves the record, and LoadCriteria then
		/// rebuilds crits from the new ids.
		/// </summary>
		public MproFilter(MproFilter f)
		{
			dataType = MproDataType.Filter;
			MproAppEx = f.MproAppEx;
			Create();
			System = f.System;
			Title = "Copy of " + f.Title;
			Description = f.Description;
			FilterDataType = f.FilterDataType;

			foreach (MproFilterCriteria c in f.Criterias)
			{
				MproFilterCriteria cnew = new MproFilterCriteria(c);
				Criteria += cnew.Id + ",";
			}

			Update();
			LoadCriteria();
		}

		public override void Create()
		{
			this.MproAppEx.Database.InsertItem(this, Guid.Empty);
		}

		/// <summary>
		/// An existing guid is loaded rather than inserted again, so calling Create twice with the
		/// same guid gives one record.
		/// </summary>
		public override void Create(Guid guid)
		{
			if (Exists(guid))
			{
				Load(guid);
			}
			else
			{
				this.MproAppEx.Database.InsertItem(this, guid);
			}
		}

		public override FieldInfo GetFieldInfo(string name)
		{
			switch (name)
			{
				case "system":
					return new FieldInfo(FieldInfo.FieldDataType.Bool, "system");
				case "mproid":
					return new FieldInfo(FieldInfo.FieldDataType.Int, "mproid");
				case "title":
					return new FieldInfo(FieldInfo.FieldDataType.String, "title");
				case "description":
					return new FieldInfo(FieldInfo.FieldDataType.String, "description");
				case "filterdatatype":
					return new FieldInfo(FieldInfo.FieldDataType.String, "filterdatatype");
				case "criteria":
					return new FieldInfo(FieldInfo.FieldDataType.String, "criteria");
				default:
					return base.GetFieldInfo(name);
			}
		}

		public override ArrayList GetFields()
		{
			ArrayList l = new ArrayList();

			l.Add("mproid");
			l.Add("title");
			l.Add("description");
			l.Add("filterdatatype");
			l.Add("criteria");

			return l;
		}

	
		/// <summary>
		/// An unknown name returns null instead of going to the base class, unlike GetFieldInfo.
		/// </summary>
		public override object GetVal(string name)
		{
			switch (name)
			{
				case "system":
					return System;
				case "mproid":
					return MproId;
				case "title":
					return Title;
				case "description":
					return Description;
				case "filterdatatype":
					return FilterDataType;
				case "criteria":
					return Criteria;
				default:
					return null;
			}
		}

		public override void SetVal(string name, object val)
		{
			switch (name)
			{
				case "system":
					System = (bool)val;
					break;
				case "mproid":
					MproId = (int)val;
					break;
				case "title":
					Title = (string)val;
					break;
				case "description":
					Description = (string)val;
					break;
				case "filterdatatype":
					// Takes either a string, parsed by name with Enum.Parse (an unknown name
					// throws ArgumentException), or an MproDataType value, which is cast directly.
					if (val.GetType() == typeof(string))
					{
						FilterDataType = (MproDataType)Enum.Parse(typeof(MproDataType), (string)val);
					}
					else
					{
						FilterDataType = (MproDataType)val;
					}
					break;
				case "criteria":
					Criteria = (string)val;
					break;
			}
		}

		/// <summary>
		/// Splits Criteria on commas, trims each piece, skips empty ones and loads each Guid. Only
		/// criteria whose Dr is non-null after Load are kept, so ids with no row are dropped. Any
		/// exception, such as a FormatException from a malformed Guid, empties crits and is
		/// passed on to the caller.
		/// </summary>
		public void LoadCriteria()
		{
			try
			{
				crits.Clear();
				string cs = Criteria.Trim();
				if (cs != "")
				{
					foreach (string s in cs.Split(','))
					{
						string os = s.Trim();
						if (os != "")
						{
							MproFilterCriteria c = new MproFilterCriteria(MproAppEx);
							c.Load(new Guid(os));
							if (c.Dr != null)
							{
								crits.Add(c);
							}
						}
					}
				}
			}
			catch
			{
				crits.Clear();
				throw;
			}
		}

		/// <summary>
		/// The changed list is cleared after loading, so values just read are not counted as edits.
		/// The criteria are rebuilt only when LoadItem did not throw.
		/// </summary>
		public override void Load(Guid guid)
		{
			try
			{
				MproAppEx.Database.LoadItem(this, guid);
				changed.Clear();
			}
			catch (Exception e)
			{
				throw e;
			}

			LoadCriteria();
		}

		/// <summary>
		/// The criteria are reloaded after saving, so Criterias matches the Criteria string just
		/// written.
		/// </summary>
		public override void Update()
		{
			MproAppEx.Database.UpdateItem(this);
			LoadCriteria();
		}

		/// <summary>
		/// Each join goes before every criterion after the first. It is chosen by bit 8 of that
		/// criterion's QCType, as MatchesFilter joins it. For example, A, then B with QCType 8, then
		/// C with QCType 16 gives "A AND B OR C". The first criterion's flag is never used, no
		/// parentheses are added, and an empty list returns "".
		/// </summary>
		public string GetFilterText()
		{
			string s = "";
			string lastjoin = "";
			int count = 0;
			foreach (MproFilterCriteria fc in Criterias)
			{
				if ((fc.QCType & MproFilterCriteria.QC_ANDLOGIC) == MproFilterCriteria.QC_ANDLOGIC)
				{
					lastjoin = " AND ";
				}
				else
				{
					lastjoin = " OR ";
				}
				if (++count > 1)
				{
					s += lastjoin;
				}
				
				s += fc.CriteriaText;
			}

			return s;
		}

		/// <summary>
		/// With no row, the getter returns 0 and the setter does nothing. Title, Description and
		/// Criteria have no such guard on their setters.
		/// </summary>
		public int MproId
		{
			get
			{
                if (dr == null)
                    return 0;

				return (int)dr["mproid"];
			}
			set
			{
				if (dr != null)
				{
					dr["mproid"] = value;
					AddChanged(FieldInfo.FieldDataType.Int, "mproid");
				}
			}
		}

		public string Title
		{
			get
			{
				if (dr == null)
				{
					return "";
				}

				return (string)dr["title"];
			}
			set
			{
				dr["title"] = value;
				AddChanged(FieldInfo.FieldDataType.String, "title");
			}
		}

		public string Description
		{
			get
			{
				if (dr == null)
				{
					return "";
				}

				return (string)dr["description"];
			}
			set
			{
				dr["description"] = value;
				AddChanged(FieldInfo.FieldDataType.String, "description");
			}
		}

		public MproDataType FilterDataType
		{
			get
			{
				if (dr == null)
				{
					return MproDataType.Unknown;
				}

				// The type is stored as its enum name (see the setter's ToString) and parsed back
				// here, so the stored text must match an MproDataType name exactly.
				return (MproDataType)Enum.Parse(typeof(MproDataType), (string)dr["filterdatatype"]);
			}
			set
			{
				if (dr != null)
				{
					dr["filterdatatype"] = value.ToString();
					AddChanged(FieldInfo.FieldDataType.String, "filterdatatype");
				}
			}
		}

		public string Criteria
		{
			get
			{
				if (dr == null)
				{
					return "";
				}

				return (string)dr["criteria"];
			}
			set
			{
				dr["criteria"] = value;
				AddChanged(FieldInfo.FieldDataType.String, "criteria");
			}
		}

		public ArrayList Criterias
		{
			get
			{
				return crits;
			}
		}

		public bool System
		{
			get
			{
                if (dr == null)
                    return false;

				return (bool)dr["system"];
			}
			set
			{
				if (dr != null)
				{
					dr["system"] = value;
					AddChanged(FieldInfo.FieldDataType.Bool, "system");
				}
			}
		}

		/// <summary>
		/// DBNull counts as false. "custom" is not listed in GetFields, so it is reached only
		/// through this property.
		/// </summary>
		public bool Custom
		{
			get
			{
                if (dr == null)
                    return false;

				if (dr["custom"] == DBNull.Value)
				{
					return false;
				}

				return (bool)dr["custom"];
			}
			set
			{
				if (dr != null)
				{
					dr["custom"] = value;
					AddChanged(FieldInfo.FieldDataType.Bool, "custom");
				}
			}
		}

		/// <summary>
		/// Orders filters by Title using string.CompareTo. obj is expected to be an MproFilter,
		/// because the as cast leaves f null otherwise.
		/// </summary>
		public int CompareTo(object obj)
		{
			MproFilter f = obj as MproFilter;
			return Title.CompareTo(f.Title);
		}

		// These are special functions for the way the loaders put together the filters for loading and when
		// there's not really a database connection around.  Use it with extreme prejudice.
		internal void LoadCriteria(DataSet ds)
		{
			// Used when criterion rows are already in a DataSet. For each id it scans every row of
			// the first table for a matching "guid" and uses the first match, so the work grows as
			// ids times rows. Matched rows are attached straight to Dr without calling Load.
			// Unmatched ids and any exception behave as in LoadCriteria().
			try
			{
				crits.Clear();
				string cs = Criteria.Trim();
				if (cs != "")
				{
					foreach (string s in cs.Split(','))
					{
						string os = s.Trim();
						if (os != "")
						{
							Guid g = new Guid(os);
							DataRow cdr = null;
							foreach (DataRow r in ds.Tables[0].Rows)
							{
								if ((Guid)r["guid"] == g)
								{
									cdr = r;
									break;
								}
							}

							if (cdr != null)
							{
								MproFilterCriteria c = new MproFilterCriteria(MproAppEx);
								c.Dr = cdr;
								crits.Add(c);
							}
						}
					}
				}
			}
			catch
			{
				crits.Clear();
				throw;
			}
		}

		#region IDisposable Members

		/// <summary>
		/// Nothing is released; the class holds no unmanaged resources.
		/// </summary>
		public void Dispose()
		{
		}

		#endregion
	}

	/// <summary>
	/// Summary description for MproGroup.
	/// </summary>
	public class MproGroup : MproItem
	{
		public MproGroup(MproAppEx_ a) 
		{
			// Sets the data type before any database call, the same order MproFilter uses.
			dataType = MproDataType.Group;
			this.MproAppEx = a;
		}

		public override void Create()
		{
			this.MproAppEx.Database.InsertItem(this, Guid.Empty);
		}

		public override void Create(Guid guid)
		{
			if (Exists(guid))
			{
				Load(guid);
			}
			else
			{
				this.MproAppEx.Database.InsertItem(this, guid);
			}
		}

		public override FieldInfo GetFieldInfo(string name)
		{
			switch (name)
			{
				case "name":
					return new FieldInfo(FieldInfo.FieldDataType.String, "name");
				case "description":
					return new FieldInfo(FieldInfo.FieldDataType.String, "description");
				case "members":
					return new FieldInfo(FieldInfo.FieldDataType.String, "members");
                case "xdata":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "xdata");

				default:
					return base.GetFieldInfo(name);
			}
		}

		public override ArrayList GetFields()
		{
			ArrayList l = new ArrayList();

			l.Add("name");
			l.Add("description");
			l.Add("members");
            l.Add("xdata");

			return l;
		}

	
		public override object GetVal(string name)
		{
			switch (name)
			{
				case "name":
					return Name;
				case "description":
					return Description;
				case "members":
					return Members;
                case "xdata":
                    return XData;

				default:
					return null;
			}
		}

		/// <summary>
		/// Unlike MproFilter.Load, this does not clear changed afterwards, and it has no criteria
		/// to rebuild.
		/// </summary>
		public override void Load(Guid guid)
		{
			MproAppEx.Database.LoadItem(this, guid);
		}

		public override void SetVal(string name, object val)
		{
			switch (name)
			{
				case "name":
					Name = (string)val;
					break;
				case "description":
					Description = (string)val;
					break;
				case "members":
					Members = (string)val;
					break;
                case "xdata":
                    XData = (string)val;
                    break;
			}
		}

		public override void Update()
		{
			// No follow-up reload is needed, because groups keep no lists derived from their
			// columns.
			MproAppEx.Database.UpdateItem(this);
		}

		public string Name
		{
			get
			{
                // Both a missing row and DBNull give "". The setter below still needs a row.
                if (dr == null || dr["name"] == DBNull.Value)
				    {
					return "";
				}

				return (string)dr["name"];
			}
			set
			{
				dr["name"] = value;
				AddChanged(FieldInfo.FieldDataType.String, "name");
			}
		}

		public string Description
		{
			get
			{
				if (dr == null || dr["description"] == DBNull.Value)
				{
					return "";
				}

				return (string)dr["description"];
			}
			set
			{
				dr["description"] = value;
				AddChanged(FieldInfo.FieldDataType.String, "description");
			}
		}

		/// <summary>
		/// Members is stored and returned as one string, and this class does not split or check it.
		/// </summary>
		public string Members
		{
			get
			{
				if (dr == null || dr["members"] == DBNull.Value)
				{
					return "";
				}

				return (string)dr["members"];
			}
			set
			{
				dr["members"] = value;
				AddChanged(FieldInfo.FieldDataType.String, "members");
			}
		}

        
	}

    //-----------------------CODE TO GENERATE QUERIES----------------
    //-----needed by metadataloading
    #region IEnumerator impl - RPNEnumerator
    /// Establishes a Reverse Polish Notation enumerator to generate queries.
    /// Adapted from .NET Framework Class Library documentation example
    internal class RPNEnumerator : System.Collections.IEnumerator
    {
        //properties
        private int _index;
        private object _current;
        private string _rpn;

        //Constructor - not part of enumerator spec
        public RPNEnumerator(string rpn)
        {
            // _current stays null until the first MoveNext.
            _index = 0;
            _rpn = rpn;
        }

        //part of IEnumerator
        public bool MoveNext()
        {
            bool retVal = false;           //return value

            //move to next value in the enumeration
            if (_rpn.Length > _index)
            {
                //parse for formatted operations ( {OPERAND} )
                string parsed = string.Empty;
                RPNValue _rpnValue = new RPNValue();
                // Characters are gathered up to the next '}', without either brace, leaving _index
                // on the '}' so that the step below moves past it. A missing '}' runs off the end
                // and throws IndexOutOfRangeException. For example, "{a}{b}+" yields OPERAND "a",
                // OPERAND "b", then OPERATION "+".
                if ('{' == _rpn[_index])        //start token
                {
                    _index++;
                        while ('}' != _rpn[_index])    //end token
                    {
                        parsed += _rpn[_index];
                        _index++;
                    }
                    _rpnValue.val = parsed;
                    _rpnValue.type = RPNValueType.OPERAND;    //token is an operand
                }

                //single element put into _current (1 char)
                else
                {
                    // Any other character, including a space or one half of "==", becomes its own
                    // one-character operation.
                    _rpnValue.val = _rpn[_index].ToString();
                    _rpnValue.type = RPNValueType.OPERATION;
                }

                _current = _rpnValue;       //update value of _current
                _index++;                   //update position in the string

                // Returns false only once _index has reached the end of the string.
                retVal = true;
            }

            return retVal;
        }

        //part of IEnumerator
        public void Reset()
        {
            // Rewinds to the start, so the next MoveNext reads the first token again.
            _index = 0;
            _current = null;
        }

        //part of IEnumerator
        public object Current
        {
            // Returns the last token read. It is null before the first MoveNext and after Reset,
            // and it keeps the last token after MoveNext returns false.
            get
            {
                return _current;
            }
        }
    }//class RPNEnumerator
    #endregion
}
