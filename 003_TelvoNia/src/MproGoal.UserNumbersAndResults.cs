/*
 * Exposes the goal columns usernum25 through usernum86 and userresults1 through userresults10 as
 * decimal properties, each reading and writing the entry of the same name through the dr member.
 * Every getter tests dr for null, then compares the entry with DBNull.Value, and only then casts
 * it, so both tests must come before the cast. Every setter does nothing unless dr exists;
 * otherwise it stores the value and then passes the column name and the Decimal type tag to
 * AddChanged. No property depends on another, and none needs to be called before another.
 */
using System;
using System.Data.Odbc;

namespace TelvoNia
{
    public partial class MproGoal : MproItem
    {
        /// <summary>
        /// A stored zero and an empty usernum25 both come back as 0m, so this getter alone cannot
        /// show whether a value was ever entered.
        /// </summary>
        public decimal UserNum25
        {
            get
            {
                // The null test on dr comes first so that no column lookup runs when there is no
                // row; reading UserNum25 then gives 0m without touching usernum25.
                if (dr == null)
                    return 0m;
                else
                {
                    // Without this comparison an empty usernum25 would reach the cast, and a cast
                    // of DBNull.Value to decimal throws InvalidCastException, so the check returns
                    // 0m in place of an exception.
                    if (dr["usernum25"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum25"];
                }
            }
            set
            {
                // When dr is null the assignment is dropped: nothing is stored and nothing is
                // recorded, so UserNum25 = 4m followed by a read still gives 0m.
                if (dr != null)
                {
                    // Assigning 0m stores an actual zero, so the field is no longer empty
                    // afterwards; the setter takes only decimal, so it never puts DBNull back into
                    // usernum25.
                    dr["usernum25"] = value;
                    // AddChanged runs after the store, on every assignment, including one that
                    // repeats the current value.
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum25");
                }
            }
        }

        /// <summary>
        /// The getter looks up usernum26 twice, once for the DBNull comparison and once for the
        /// cast. A stored value that cannot be cast to decimal throws rather than reading as 0m.
        /// </summary>
        public decimal UserNum26
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum26"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum26"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum26"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum26");
                }
            }
        }

        /// <summary>
        /// No rounding, clamping or range check happens in either accessor: setting 1234.5678m
        /// passes exactly that decimal on for usernum27.
        /// </summary>
        public decimal UserNum27
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum27"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum27"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum27"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum27");
                }
            }
        }

        /// <summary>
        /// Setting this property changes only usernum28, because each setter writes and reports
        /// exactly one column name and leaves every other field alone.
        /// </summary>
        public decimal UserNum28
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum28"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum28"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum28"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum28");
                }
            }
        }

        /// <summary>
        /// Reading has no side effect here: the getter never writes to dr and never calls
        /// AddChanged, so reading usernum29 many times records nothing as changed.
        /// </summary>
        public decimal UserNum29
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum29"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum29"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum29"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum29");
                }
            }
        }

        /// <summary>
        /// Negative values pass straight through: setting -2.5m stores -2.5m in usernum30 and calls
        /// AddChanged with the Decimal tag. Zero gets no special treatment on write.
        /// </summary>
        public decimal UserNum30
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum30"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum30"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum30"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum30");
                }
            }
        }

        /// <summary>
        /// The column name usernum31 appears four times in this block, and all four must agree. If
        /// the setter's string differed from the getter's, writes would land in one column while
        /// reads came from another.
        /// </summary>
        public decimal UserNum31
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum31"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum31"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum31"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum31");
                }
            }
        }

        /// <summary>
        /// With dr present and usernum32 empty, the getter takes the DBNull branch and returns 0m.
        /// After UserNum32 = 15m on the same row, that branch no longer applies and the cast path
        /// runs.
        /// </summary>
        public decimal UserNum32
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum32"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum32"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum32"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum32");
                }
            }
        }

        /// <summary>
        /// Because the setter does nothing when dr is null, code that assigns UserNum33 before the
        /// row exists loses the value without any error; assign only once dr is set.
        /// </summary>
        public decimal UserNum33
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum33"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum33"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum33"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum33");
                }
            }
        }

        /// <summary>
        /// Both 0m branches, a missing dr and an empty usernum34, give the same result, so a zero
        /// alone cannot tell which case occurred or whether a real zero is stored.
        /// </summary>
        public decimal UserNum34
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum34"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum34"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum34"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum34");
                }
            }
        }

        /// <summary>
        /// The Decimal tag passed to AddChanged matches the property type and the cast on
        /// usernum35. Changing the field's type would mean changing the property type, the cast and
        /// the tag together.
        /// </summary>
        public decimal UserNum35
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum35"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum35"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum35"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum35");
                }
            }
        }

        /// <summary>
        /// decimal.MaxValue and decimal.MinValue are both accepted without any check; this property
        /// puts no bounds on what goes into usernum36.
        /// </summary>
        public decimal UserNum36
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum36"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum36"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum36"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum36");
                }
            }
        }

        /// <summary>
        /// Writing the value already stored, say 3m over 3m, still assigns usernum37 and still
        /// calls AddChanged, because the setter never compares the old and new values.
        /// </summary>
        public decimal UserNum37
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum37"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum37"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum37"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum37");
                }
            }
        }

        /// <summary>
        /// Only a null dr makes the setter skip; an empty usernum38 does not. Assigning 0m to an
        /// empty field turns it from DBNull into a stored zero and reports the change.
        /// </summary>
        public decimal UserNum38
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum38"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum38"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum38"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum38");
                }
            }
        }

        /// <summary>
        /// In the getter, dr is checked for null before any lookup, so reading usernum39 from an
        /// object whose dr is null returns 0m rather than throwing.
        /// </summary>
        public decimal UserNum39
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum39"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum39"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum39"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum39");
                }
            }
        }

        /// <summary>
        /// A stored 40.25m comes back as 40.25m through the cast path. A stored DBNull returns 0m
        /// from the earlier branch, and the cast is never reached.
        /// </summary>
        public decimal UserNum40
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum40"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum40"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum40"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum40");
                }
            }
        }

        /// <summary>
        /// Neither accessor catches any exception, so a failure from the lookup or the cast on
        /// usernum41 reaches the caller unchanged.
        /// </summary>
        public decimal UserNum41
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum41"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum41"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum41"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum41");
                }
            }
        }

        /// <summary>
        /// The setter stores first and calls AddChanged second. If the assignment to usernum42
        /// throws, AddChanged is not called, so no change is reported for a value that was not
        /// stored.
        /// </summary>
        public decimal UserNum42
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum42"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum42"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum42"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum42");
                }
            }
        }

        /// <summary>
        /// 0.10m and 0.1m compare equal as decimals, but the setter passes on whichever one the
        /// caller supplied, with its own scale, for usernum43.
        /// </summary>
        public decimal UserNum43
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum43"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum43"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum43"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum43");
                }
            }
        }

        /// <summary>
        /// With no row, reads and writes stay consistent and raise nothing: UserNum44 = 9m is
        /// ignored, and UserNum44 then reads 0m.
        /// </summary>
        public decimal UserNum44
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum44"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum44"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum44"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum44");
                }
            }
        }

        /// <summary>
        /// The getter returns decimal, not decimal?, so an empty usernum45 cannot be reported as
        /// null; 0m is the only value available for that case.
        /// </summary>
        public decimal UserNum45
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum45"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum45"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum45"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum45");
                }
            }
        }

        /// <summary>
        /// Each read of usernum46 does two lookups on dr by name. Code that needs the value many
        /// times in a loop can read the property once into a local.
        /// </summary>
        public decimal UserNum46
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum46"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum46"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum46"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum46");
                }
            }
        }

        /// <summary>
        /// Setting UserNum47 = 0m where usernum47 holds 5m stores zero and reports the change.
        /// Afterwards the getter returns 0m through the cast path, not the DBNull path.
        /// </summary>
        public decimal UserNum47
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum47"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum47"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum47"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum47");
                }
            }
        }

        /// <summary>
        /// The same lower-case literal indexes dr and is passed to AddChanged, so renaming the
        /// column means changing both.
        /// </summary>
        public decimal UserNum48
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum48"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum48"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum48"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum48");
                }
            }
        }

        /// <summary>
        /// Assigning default(decimal), which is 0m, to usernum49 is treated like any other write:
        /// it is stored and reported.
        /// </summary>
        public decimal UserNum49
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum49"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum49"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum49"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum49");
                }
            }
        }

        /// <summary>
        /// The getter keeps no cache: each call looks up usernum50 again, so a value placed in dr
        /// by other code shows up on the next read.
        /// </summary>
        public decimal UserNum50
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum50"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum50"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum50"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum50");
                }
            }
        }

        /// <summary>
        /// Only dr itself is checked for null. If dr exists but has no usernum51 entry, the lookup
        /// still runs, because the getter never tests whether the column exists.
        /// </summary>
        public decimal UserNum51
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum51"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum51"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum51"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum51");
                }
            }
        }

        /// <summary>
        /// Writing 100m and then 80m leaves 80m in usernum52 and calls AddChanged once for each
        /// write, twice in all.
        /// </summary>
        public decimal UserNum52
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum52"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum52"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum52"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum52");
                }
            }
        }

        /// <summary>
        /// Both accessors use only dr, the literal usernum53 and AddChanged; they read and write no
        /// other member of the class.
        /// </summary>
        public decimal UserNum53
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum53"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum53"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum53"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum53");
                }
            }
        }

        /// <summary>
        /// Because an empty usernum54 reads as 0m, sums built from this property count empties as
        /// zeros: 10m, empty and 20m total 30m over three values.
        /// </summary>
        public decimal UserNum54
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum54"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum54"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum54"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum54");
                }
            }
        }

        /// <summary>
        /// Averages count empties as zeros too: usernum55 values of 6m, empty and 9m across three
        /// goals average 5m, not 7.5m.
        /// </summary>
        public decimal UserNum55
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum55"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum55"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum55"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum55");
                }
            }
        }

        /// <summary>
        /// The setter accepts fractions below a cent, such as 0.0001m, and passes them on for
        /// usernum56 unchanged.
        /// </summary>
        public decimal UserNum56
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum56"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum56"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum56"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum56");
                }
            }
        }

        /// <summary>
        /// Nothing here raises an event or notifies a listener. Apart from the store into dr, the
        /// only effect of a write to usernum57 is the AddChanged call.
        /// </summary>
        public decimal UserNum57
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum57"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum57"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum57"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum57");
                }
            }
        }

        /// <summary>
        /// -0.00m compares equal to 0m as a decimal, so a stored value like that in usernum58
        /// cannot be told apart from an empty field by comparison.
        /// </summary>
        public decimal UserNum58
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum58"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum58"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum58"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum58");
                }
            }
        }

        /// <summary>
        /// The DBNull test is nested inside the dr check, so it runs only when dr exists. Swapping
        /// the two tests would try the usernum59 lookup on a null dr.
        /// </summary>
        public decimal UserNum59
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum59"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum59"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum59"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum59");
                }
            }
        }

        /// <summary>
        /// Rounding for display is left to the caller: 60.125m read from usernum60 is returned with
        /// all its digits.
        /// </summary>
        public decimal UserNum60
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum60"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum60"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum60"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum60");
                }
            }
        }

        /// <summary>
        /// UserNum61 = UserNum25 copies 0m whenever usernum25 is empty, so the copy turns an empty
        /// source into a stored zero in usernum61.
        /// </summary>
        public decimal UserNum61
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum61"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum61"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum61"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum61");
                }
            }
        }

        /// <summary>
        /// The guard is the only test on write. Once it passes, the store to usernum62 and the
        /// AddChanged call always run, unless the store throws.
        /// </summary>
        public decimal UserNum62
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum62"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum62"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum62"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum62");
                }
            }
        }

        /// <summary>
        /// UserNum63 += 1m reads and then writes. An empty usernum63 becomes 1m because the read
        /// gives 0m. With dr null the read gives 0m and the write is dropped.
        /// </summary>
        public decimal UserNum63
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum63"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum63"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum63"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum63");
                }
            }
        }

        /// <summary>
        /// Decimal arithmetic on the result is exact for values such as 0.1m + 0.2m = 0.3m, so
        /// comparisons on usernum64 can use plain equality without a tolerance.
        /// </summary>
        public decimal UserNum64
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum64"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum64"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum64"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum64");
                }
            }
        }

        /// <summary>
        /// The tag passed to AddChanged is the fixed FieldInfo.FieldDataType.Decimal, not something
        /// taken from the runtime type of value, so every write of usernum65 reports the same tag.
        /// </summary>
        public decimal UserNum65
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum65"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum65"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum65"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum65");
                }
            }
        }

        /// <summary>
        /// UserNum66 -= 4m on a stored 10m leaves 6m in usernum66 and makes one AddChanged call,
        /// from the set half of the compound assignment.
        /// </summary>
        public decimal UserNum66
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum66"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum66"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum66"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum66");
                }
            }
        }

        /// <summary>
        /// Only DBNull becomes 0m. Any other stored value in usernum67 that cannot be cast to
        /// decimal, a string for example, makes the getter throw.
        /// </summary>
        public decimal UserNum67
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum67"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum67"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum67"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum67");
                }
            }
        }

        /// <summary>
        /// Copying every numeric field from one goal to another through these properties reports
        /// each target field as changed, even where the value is the same.
        /// </summary>
        public decimal UserNum68
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum68"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum68"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum68"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum68");
                }
            }
        }

        /// <summary>
        /// Setting UserNum69 inside a loop that runs five times calls AddChanged five times with
        /// usernum69, once per assignment.
        /// </summary>
        public decimal UserNum69
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum69"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum69"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum69"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum69");
                }
            }
        }

        /// <summary>
        /// Each branch of the getter returns at once, so for an empty usernum70 the cast line is
        /// skipped entirely and no conversion error can arise.
        /// </summary>
        public decimal UserNum70
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum70"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum70"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum70"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum70");
                }
            }
        }

        /// <summary>
        /// Comparing two goals on this property treats an empty usernum71 as equal to a stored
        /// zero, since 0m == 0m holds in either case.
        /// </summary>
        public decimal UserNum71
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum71"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum71"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum71"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum71");
                }
            }
        }

        /// <summary>
        /// The dr check runs at the moment of each assignment. An object that gets a dr after an
        /// ignored write keeps nothing of that earlier write to usernum72.
        /// </summary>
        public decimal UserNum72
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum72"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum72"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum72"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum72");
                }
            }
        }

        /// <summary>
        /// For max or min over many goals, empties enter as 0m: usernum73 values of -5m, empty and
        /// -2m give a maximum of 0m, not -2m.
        /// </summary>
        public decimal UserNum73
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum73"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum73"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum73"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum73");
                }
            }
        }

        /// <summary>
        /// A non-null dr is all the setter needs. It does not check whether usernum74 is empty or
        /// compare it with any other field before storing.
        /// </summary>
        public decimal UserNum74
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum74"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum74"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum74"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum74");
                }
            }
        }

        /// <summary>
        /// Values such as 0.75m and 75m are both accepted; the setter attaches no unit or scale to
        /// usernum75.
        /// </summary>
        public decimal UserNum75
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum75"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum75"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum75"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum75");
                }
            }
        }

        /// <summary>
        /// A test such as UserNum76 &gt; 0m is false for an empty field, for a stored zero and for
        /// a null dr alike.
        /// </summary>
        public decimal UserNum76
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum76"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum76"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum76"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum76");
                }
            }
        }

        /// <summary>
        /// Both zero branches return the literal 0m, which has scale zero. A stored 0.00m comes
        /// back through the cast as it is stored, so the two zeros can print differently.
        /// </summary>
        public decimal UserNum77
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum77"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum77"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum77"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum77");
                }
            }
        }

        /// <summary>
        /// C# converts int to decimal implicitly, so UserNum78 = 5 reaches the setter as 5m.
        /// </summary>
        public decimal UserNum78
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum78"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum78"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum78"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum78");
                }
            }
        }

        /// <summary>
        /// C# has no implicit conversion from double to decimal, so a double needs an explicit cast
        /// first; (decimal)0.1 gives 0.1m before the setter runs.
        /// </summary>
        public decimal UserNum79
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum79"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum79"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum79"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum79");
                }
            }
        }

        /// <summary>
        /// Subtraction counts an empty field as zero: usernum80 holding 50m minus an empty field
        /// gives 50m, the same as subtracting a stored zero.
        /// </summary>
        public decimal UserNum80
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum80"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum80"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum80"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum80");
                }
            }
        }

        /// <summary>
        /// A write to usernum81 has two effects, the stored value and the AddChanged call. When dr
        /// is null it has neither.
        /// </summary>
        public decimal UserNum81
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum81"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum81"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum81"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum81");
                }
            }
        }

        /// <summary>
        /// No arithmetic happens inside this property. An OverflowException from UserNum82 += x
        /// comes from the caller's decimal addition, before the setter runs.
        /// </summary>
        public decimal UserNum82
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum82"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum82"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum82"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum82");
                }
            }
        }

        /// <summary>
        /// Division needs a zero check by the caller: an empty usernum83 reads as 0m, so 10m /
        /// UserNum83 throws DivideByZeroException.
        /// </summary>
        public decimal UserNum83
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum83"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum83"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum83"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum83");
                }
            }
        }

        /// <summary>
        /// ToString on the result gives "0" for an empty usernum84 or a missing dr, because both
        /// cases return the literal 0m.
        /// </summary>
        public decimal UserNum84
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum84"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum84"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum84"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum84");
                }
            }
        }

        /// <summary>
        /// The getter returns either 0m or the result of the cast, so every non-empty usernum85
        /// must be castable to decimal for reads to succeed.
        /// </summary>
        public decimal UserNum85
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum85"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum85"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum85"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum85");
                }
            }
        }

        /// <summary>
        /// This is the last numbered custom field. The result properties after it use the same
        /// getter and setter shape with userresults column names.
        /// </summary>
        public decimal UserNum86
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["usernum86"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["usernum86"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["usernum86"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "usernum86");
                }
            }
        }
        /// <summary>
        /// A result that has not been recorded yet reads 0m, which is also what a recorded zero
        /// result reads. Callers that must tell these apart cannot rely on this getter.
        /// </summary>
        public decimal UserResults1
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["userresults1"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["userresults1"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["userresults1"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "userresults1");
                }
            }
        }

        /// <summary>
        /// Comparing a result with a target treats empties as zero on both sides: an empty
        /// userresults2 against a target of 0m counts as met under &gt;=.
        /// </summary>
        public decimal UserResults2
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["userresults2"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["userresults2"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["userresults2"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "userresults2");
                }
            }
        }

        /// <summary>
        /// Setting this result on a goal with no dr is lost without error. Set it only after the
        /// row is present, or the later read returns 0m.
        /// </summary>
        public decimal UserResults3
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["userresults3"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["userresults3"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["userresults3"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "userresults3");
                }
            }
        }

        /// <summary>
        /// Summing results across goals treats an empty userresults4 as zero: 3m, empty and 4m
        /// total 7m.
        /// </summary>
        public decimal UserResults4
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["userresults4"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["userresults4"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["userresults4"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "userresults4");
                }
            }
        }

        /// <summary>
        /// UserResults5 = UserNum30 copies the decimal as read, turning an empty usernum30 into a
        /// stored 0m in userresults5.
        /// </summary>
        public decimal UserResults5
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["userresults5"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["userresults5"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["userresults5"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "userresults5");
                }
            }
        }

        /// <summary>
        /// Each assignment reports userresults6 to AddChanged only after storing it. If the store
        /// throws, no report is made for this field.
        /// </summary>
        public decimal UserResults6
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["userresults6"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["userresults6"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["userresults6"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "userresults6");
                }
            }
        }

        /// <summary>
        /// A ratio such as UserResults7 / UserNum40 * 100m throws DivideByZeroException when
        /// usernum40 is empty or zero, because both read as 0m.
        /// </summary>
        public decimal UserResults7
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["userresults7"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["userresults7"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["userresults7"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "userresults7");
                }
            }
        }

        /// <summary>
        /// Rounding, for example Math.Round(UserResults8, 2) turning 8.456m into 8.46m, is left to
        /// callers; the getter returns the stored digits.
        /// </summary>
        public decimal UserResults8
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["userresults8"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["userresults8"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["userresults8"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "userresults8");
                }
            }
        }

        /// <summary>
        /// Reads and writes of userresults9 touch no other field, so editing this block cannot
        /// affect another column unless its literal is changed to that column's name.
        /// </summary>
        public decimal UserResults9
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["userresults9"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["userresults9"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["userresults9"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "userresults9");
                }
            }
        }

        /// <summary>
        /// All four literals in this block must end in 10. Copying a block for a new column means
        /// checking the digit suffix in each of them.
        /// </summary>
        public decimal UserResults10
        {
            get
            {
                if (dr == null)
                    return 0m;
                else
                {
                    if (dr["userresults10"] == DBNull.Value)
                        return 0m;
                    else
                        return (decimal)dr["userresults10"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["userresults10"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "userresults10");
                }
            }
        }

    }
}
