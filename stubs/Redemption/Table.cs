// Stand-in for the Outlook MAPI library "Redemption": contents tables, their restrictions and MAPIUtils.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Redemption
{
    /// <summary>
    /// The items of one folder as rows of the chosen columns, narrowed by the filter's restriction.
    /// </summary>
    public class MAPITable
    {
        /// <summary>
        /// Value of a column that an item does not have.
        /// </summary>
        private const int MapiENotFound = unchecked((int)0x8004010F);

        private readonly RDOFolder folder;
        private Restriction restriction;
        private List<System.Xml.Linq.XElement> rows;
        private int position;

        internal MAPITable(RDOFolder folder)
        {
            this.folder = folder;
            Filter = new TableFilter(this);
        }

        public uint[] Columns { get; set; }

        public TableFilter Filter { get; private set; }

        public int RowCount
        {
            get { return Rows().Count; }
        }

        public void GoToFirst()
        {
            rows = null;
            position = 0;
        }

        /// <summary>
        /// The next row, or null past the last one.
        /// </summary>
        public object GetRow()
        {
            var item = Rows().ElementAtOrDefault(position);
            if (item == null)
            {
                return null;
            }
            position++;
            return Columns.Select(tag => folder.Store.GetValue(item, (int)tag) ?? MapiENotFound).ToArray();
        }

        internal void Restrict(Restriction value)
        {
            restriction = value;
            rows = null;
            position = 0;
        }

        /// <summary>
        /// The items that pass the restriction, worked out once per restriction or GoToFirst.
        /// </summary>
        private List<System.Xml.Linq.XElement> Rows()
        {
            return rows ?? (rows = folder.Element.Elements("item").Where(item => restriction == null || restriction.Matches(tag => folder.Store.GetValue(item, tag))).ToList());
        }
    }

    public class TableFilter
    {
        private readonly MAPITable table;
        private Restriction root;

        internal TableFilter(MAPITable table)
        {
            this.table = table;
        }

        /// <summary>
        /// Starts a new restriction of the given kind and returns it to be filled in.
        /// </summary>
        public object SetKind(RestrictionKind kind)
        {
            root = Restriction.Create(kind);
            return root;
        }

        public void Restrict()
        {
            table.Restrict(root);
        }
    }

    public interface IRestrictionAnd
    {
        object Add(RestrictionKind kind);
    }

    public interface IRestrictionOr
    {
        object Add(RestrictionKind kind);
    }

    public interface IRestrictionProperty
    {
        PropsRelop relop { get; set; }
        int ulPropTag { get; set; }
        object lpProp { get; set; }
    }

    public interface IRestrictionExist
    {
        int ulPropTag { get; set; }
    }

    public abstract class Restriction
    {
        internal static Restriction Create(RestrictionKind kind)
        {
            switch (kind)
            {
                case RestrictionKind.RES_AND:
                    return new RestrictionGroup(true);
                case RestrictionKind.RES_OR:
                    return new RestrictionGroup(false);
                case RestrictionKind.RES_PROPERTY:
                    return new RestrictionProperty();
                case RestrictionKind.RES_EXIST:
                    return new RestrictionExist();
                default:
                    throw new NotSupportedException(kind.ToString());
            }
        }

        /// <summary>
        /// Whether a row passes, valueOf giving a property by tag or null when it is not set.
        /// </summary>
        internal abstract bool Matches(Func<int, object> valueOf);
    }

    internal class RestrictionGroup : Restriction, IRestrictionAnd, IRestrictionOr
    {
        private readonly bool all;
        private readonly List<Restriction> children = new List<Restriction>();

        public RestrictionGroup(bool all)
        {
            this.all = all;
        }

        public object Add(RestrictionKind kind)
        {
            var child = Create(kind);
            children.Add(child);
            return child;
        }

        internal override bool Matches(Func<int, object> valueOf)
        {
            return all ? children.All(c => c.Matches(valueOf)) : children.Any(c => c.Matches(valueOf));
        }
    }

    internal class RestrictionProperty : Restriction, IRestrictionProperty
    {
        public PropsRelop relop { get; set; }
        public int ulPropTag { get; set; }
        public object lpProp { get; set; }

        internal override bool Matches(Func<int, object> valueOf)
        {
            var value = valueOf(ulPropTag);
            if (value == null || value.GetType() != lpProp.GetType())
            {
                return false;
            }

            int comparison = Comparer.Default.Compare(value, lpProp);
            switch (relop)
            {
                case PropsRelop.RELOP_LT:
                    return comparison < 0;
                case PropsRelop.RELOP_LE:
                    return comparison <= 0;
                case PropsRelop.RELOP_GT:
                    return comparison > 0;
                case PropsRelop.RELOP_GE:
                    return comparison >= 0;
                case PropsRelop.RELOP_EQ:
                    return comparison == 0;
                default:
                    return comparison != 0;
            }
        }
    }

    internal class RestrictionExist : Restriction, IRestrictionExist
    {
        public int ulPropTag { get; set; }

        internal override bool Matches(Func<int, object> valueOf)
        {
            return valueOf(ulPropTag) != null;
        }
    }

    public class MAPIUtils
    {
        /// <summary>
        /// A binary value, such as an entry ID, as hexadecimal text.
        /// </summary>
        public string HrArrayToString(object value)
        {
            return string.Concat(((byte[])value).Select(b => b.ToString("X2")));
        }
    }
}
