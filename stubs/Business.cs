// Stand-in for the portal framework that hosts the Security module: Welririx.Core.Business,
// business objects persisted field by field (their public properties) through the DataProvider.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Welririx.Core.Data;
using Welririx.Core.Metadata;

namespace Welririx.Core.Business
{
    public abstract class BusinessObject
    {
        readonly string table, keyField;

        protected BusinessObject(string table, string keyField)
        {
            this.table = table;
            this.keyField = keyField;
        }

        internal string TableName => table;

        IEnumerable<PropertyInfo> Fields => GetType().GetProperties().Where(p => p.CanWrite && p.Name != keyField);

        int Key
        {
            get => (int)GetType().GetProperty(keyField).GetValue(this);
            set => GetType().GetProperty(keyField).SetValue(this, value);
        }

        internal void Read(IDictionary<string, object> row)
        {
            Key = (int)row[keyField];
            foreach (var p in Fields)
            {
                row.TryGetValue(p.Name, out object v);
                if (p.PropertyType == typeof(CodeItem))
                    p.SetValue(this, new CodeItem { Code = (string)v });
                else
                    p.SetValue(this, v ?? (p.PropertyType.IsValueType ? Activator.CreateInstance(p.PropertyType) : null));
            }
        }

        Dictionary<string, object> Write()
        {
            var row = new Dictionary<string, object>();
            foreach (var p in Fields)
            {
                object v = p.GetValue(this);
                // Empty values are stored as null
                row[p.Name] = v is CodeItem code ? code.Code : Equals(v, NullDefault.DateTimeDefault) ? null : v;
            }
            return row;
        }

        public DataProvider GetProvider() => DataProvider.Default;

        public Result LoadByKey()
        {
            var row = GetProvider().Get(table, Key);
            if (row == null)
                return Result.NoDataFound;
            Read(row);
            return Result.Success;
        }

        public Result Add()
        {
            Key = GetProvider().Insert(table, keyField, Write());
            return Result.Success;
        }

        public Result Update() =>
            GetProvider().Update(table, Key, Write()) ? Result.Success : Result.Fail(table + " " + Key + " is not stored.");

        public Result Delete() =>
            GetProvider().Delete(table, Key) ? Result.Success : Result.Fail(table + " " + Key + " is not stored.");

        public Result CommitTransaction()
        {
            GetProvider().CommitTransaction();
            return Result.Success;
        }

        public Result RollBackTransaction()
        {
            GetProvider().RollBackTransaction();
            return Result.Success;
        }
    }

    /// <summary>
    /// The business objects of one kind that match a query.
    /// </summary>
    public abstract class BusinessObjectCollection<T> : List<T> where T : BusinessObject, new()
    {
        public Result Load(DBOperativeCollection where)
        {
            Clear();
            foreach (var row in DataProvider.Default.Select(new T().TableName, where))
            {
                var item = new T();
                item.Read(row);
                Add(item);
            }
            return Count == 0 ? Result.NoDataFound : Result.Success;
        }
    }
}

namespace Welririx.Core.Metadata
{
    /// <summary>
    /// A value picked from a code table, stored as its code.
    /// </summary>
    public class CodeItem
    {
        public string Code { get; set; }

        public override string ToString() => Code;
    }
}
