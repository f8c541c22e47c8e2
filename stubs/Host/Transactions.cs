// Stand-in for the CAD host's transactions (Autodesk.AutoCAD.DatabaseServices): one stack per database.
// A transaction that ends without Commit undoes what it added and changed; a nested one's commit counts
// only when the outer one commits. When the outermost one commits, the stand-in writes one line to
// standard output for each object it added or changed.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using HostException = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class TransactionManager
    {
        private readonly List<Transaction> open = new List<Transaction>();

        internal TransactionManager(Database database)
        {
            Database = database;
        }

        internal Database Database { get; private set; }

        public Transaction StartTransaction()
        {
            var transaction = new Transaction(this, TopTransaction);
            open.Add(transaction);
            return transaction;
        }

        /// <summary>The innermost open transaction; null when none is open.</summary>
        public Transaction TopTransaction
        {
            get { return open.Count == 0 ? null : open[open.Count - 1]; }
        }

        /// <summary>Ends the transaction; transactions still open inside it are aborted first.</summary>
        internal void End(Transaction transaction)
        {
            while (open.Contains(transaction) && TopTransaction != transaction)
                TopTransaction.Abort();
            open.Remove(transaction);
        }
    }

    public class Transaction : IDisposable
    {
        private readonly TransactionManager manager;
        private readonly Transaction outer;
        private readonly List<DBObject> touched = new List<DBObject>();
        private readonly Dictionary<DBObject, DBObject> snapshots = new Dictionary<DBObject, DBObject>();
        private readonly HashSet<DBObject> added = new HashSet<DBObject>();
        private bool ended;

        internal Transaction(TransactionManager manager, Transaction outer)
        {
            this.manager = manager;
            this.outer = outer;
        }

        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            CheckOpen();
            DBObject value = manager.Database.GetObject(id);
            if (mode == OpenMode.ForWrite && !added.Contains(value) && !snapshots.ContainsKey(value))
            {
                snapshots.Add(value, value.Snapshot());
                touched.Add(value);
            }
            return value;
        }

        /// <summary>Makes the transaction own an object just added to the database, so that an abort removes it.</summary>
        public void AddNewlyCreatedDBObject(DBObject value, bool add)
        {
            CheckOpen();
            if (add && value.ObjectId.IsNull)
                throw new HostException(ErrorStatus.NullObjectId, "The object is not in the database.");
            if (add && added.Add(value))
                touched.Add(value);
        }

        public void Commit()
        {
            CheckOpen();
            ended = true;
            manager.End(this);
            if (outer != null)
                outer.TakeOver(this);
            else
                Report();
        }

        public void Abort()
        {
            if (ended)
                return;
            ended = true;
            manager.End(this);
            for (int i = touched.Count - 1; i >= 0; i--)
            {
                DBObject value = touched[i];
                if (added.Contains(value))
                    manager.Database.RemoveObject(value);
                else
                    value.Restore(snapshots[value]);
            }
        }

        public void Dispose()
        {
            Abort();
        }

        private void CheckOpen()
        {
            if (ended)
                throw new HostException(ErrorStatus.NotApplicable, "The transaction has ended.");
        }

        /// <summary>A committed nested transaction hands its changes to this one, which may still undo them.</summary>
        private void TakeOver(Transaction inner)
        {
            foreach (DBObject value in inner.touched)
            {
                if (added.Contains(value) || snapshots.ContainsKey(value))
                    continue;
                if (inner.added.Contains(value))
                    added.Add(value);
                else
                    snapshots.Add(value, inner.snapshots[value]);
                touched.Add(value);
            }
        }

        private void Report()
        {
            foreach (DBObject value in touched)
            {
                if (added.Contains(value))
                    Console.WriteLine("Added " + value.Line());
                else if (snapshots[value].Line() != value.Line())
                    Console.WriteLine("Changed " + value.Line());
            }
        }
    }
}
