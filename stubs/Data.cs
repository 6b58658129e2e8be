// Stand-in for the portal framework that hosts the Security module: Welririx.Core.Data,
// the query operatives and a small in-memory store in place of the portal database.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welririx.Core.Data
{
    public enum ComparisonOperator { EQ, NOTEQ, GT, ISNULL }

    public enum Concatinator { and, Or }

    public abstract class DBOperative
    {
        // How this operative joins the ones before it
        public Concatinator Join = Concatinator.and;

        public abstract bool Matches(IDictionary<string, object> row);
    }

    public class DBOperativeCollection : List<DBOperative>
    {
        public bool Matches(IDictionary<string, object> row, Concatinator? join = null)
        {
            bool match = true;
            for (int i = 0; i < Count; i++)
            {
                bool m = this[i].Matches(row);
                match = i == 0 ? m : (join ?? this[i].Join) == Concatinator.Or ? match || m : match && m;
            }
            return match;
        }
    }

    /// <summary>
    /// Compares the field named by a common id ("BusObj.Field") with a value.
    /// </summary>
    public class IDOperativeByCommonID : DBOperative
    {
        public string Callee, CommonID;
        public ComparisonOperator Operator;
        public object Value;

        public IDOperativeByCommonID(string callee, string commonID, ComparisonOperator op, object value)
        {
            Callee = callee;
            CommonID = commonID;
            Operator = op;
            Value = value;
        }

        public override bool Matches(IDictionary<string, object> row)
        {
            // A row holds its own fields by name, and joined fields by their common id
            string field = row.ContainsKey(CommonID) ? CommonID : CommonID.Substring(CommonID.IndexOf('.') + 1);
            row.TryGetValue(field, out object v);
            switch (Operator)
            {
                case ComparisonOperator.ISNULL: return v == null;
                case ComparisonOperator.EQ: return Equals(v, Value);
                case ComparisonOperator.NOTEQ: return v != null && !Equals(v, Value);
                default: return v != null && ((IComparable)v).CompareTo(Value) > 0;
            }
        }
    }

    /// <summary>
    /// A bracketed group: its members joined by the inner concatinator, the group by the outer one.
    /// </summary>
    public class IDOpNestCollection : DBOperative
    {
        public DBOperativeCollection Members;
        public Concatinator Inner;

        public IDOpNestCollection(DBOperativeCollection members, Concatinator inner, Concatinator outer)
        {
            Members = members;
            Inner = inner;
            Join = outer;
        }

        public override bool Matches(IDictionary<string, object> row) => Members.Matches(row, Inner);
    }

    /// <summary>
    /// The portal database: rows of named fields per business object, keyed by an integer key.
    /// </summary>
    public class DataProvider
    {
        public static readonly DataProvider Default = new DataProvider();

        Dictionary<string, SortedDictionary<int, Dictionary<string, object>>> tables = new Dictionary<string, SortedDictionary<int, Dictionary<string, object>>>();
        Dictionary<string, SortedDictionary<int, Dictionary<string, object>>> saved;

        SortedDictionary<int, Dictionary<string, object>> Table(string name)
        {
            if (!tables.TryGetValue(name, out var table))
                tables[name] = table = new SortedDictionary<int, Dictionary<string, object>>();
            return table;
        }

        public void Clear()
        {
            tables.Clear();
            saved = null;
        }

        public int Insert(string table, string keyField, IDictionary<string, object> fields)
        {
            var rows = Table(table);
            int key = rows.Count == 0 ? 1 : rows.Keys.Max() + 1;
            rows[key] = new Dictionary<string, object>(fields) { [keyField] = key };
            return key;
        }

        public Dictionary<string, object> Get(string table, int key) =>
            Table(table).TryGetValue(key, out var row) ? row : null;

        public bool Update(string table, int key, IDictionary<string, object> fields)
        {
            var row = Get(table, key);
            if (row != null)
                foreach (var f in fields)
                    row[f.Key] = f.Value;
            return row != null;
        }

        public bool Delete(string table, int key) => Table(table).Remove(key);

        public List<Dictionary<string, object>> Select(string table, DBOperativeCollection where) =>
            Table(table).Values.Where(row => where == null || where.Matches(row)).ToList();

        public void BeginTransaction()
        {
            saved = tables.ToDictionary(t => t.Key, t => new SortedDictionary<int, Dictionary<string, object>>(
                t.Value.ToDictionary(r => r.Key, r => new Dictionary<string, object>(r.Value))));
        }

        public void CommitTransaction() => saved = null;

        public void RollBackTransaction()
        {
            if (saved != null)
                tables = saved;
            saved = null;
        }
    }
}
