/*
 * Collects SQL statements and runs them as one batch through a VistaDBHelper, using the helper's
 * bulk method that matches the transaction type. Execute succeeds only when every queued statement
 * changed exactly one row. The helper comes from the constructor or is passed to Execute.
 */
using System;
using System.Collections.Generic;

namespace Brarito.HAL.DataStorage
{
    public enum TransactionType
    {
        None,
        Delete,
        Insert,
        Update,
        BulkDelete,
        SerialQueue,
        SeriallyExecuteAndIgnore
    }

    public sealed class Transaction : IDisposable
    {
        private List<string> m_statements = new List<string>();
        private TransactionType m_txType;
        private VistaDBHelper m_helper;

        public Transaction(VistaDBHelper helper, TransactionType type)
        {
            m_txType = type;
            m_helper = helper;          
        }

        /// <summary>
        /// Leaves the helper unset, so an instance built this way needs Execute(helper).
        /// </summary>
        public Transaction(TransactionType type)
        {
            m_txType = type;
        }

        public void Dispose()
        {
            // Only empties the queue; the helper and its connection are left open.
            m_statements.Clear();
            GC.SuppressFinalize(this);
        }

        public void Enqueue(string statement)
        {           
            m_statements.Add(statement);
        }

        public bool Execute()
        {
            return ExecuteInner(m_helper);
        }

        public bool Execute(VistaDBHelper helper)
        {
            return ExecuteInner(helper);
        }

        private bool ExecuteInner(VistaDBHelper helper)
        {
            // For example, with three statements where one changes no rows, the bulk method
            // returns 2, which is not 3, so the result is false.
            if (TransactionType.Update == m_txType || TransactionType.SerialQueue == m_txType)
                return (helper.BulkUpdate(m_statements) == m_statements.Count);
            else if (TransactionType.Insert == m_txType)
                return (helper.BulkInsert(m_statements) == m_statements.Count);
            else if (TransactionType.Delete == m_txType || TransactionType.BulkDelete == m_txType)
                return (helper.BulkDelete(m_statements) == m_statements.Count);
            else if (TransactionType.SeriallyExecuteAndIgnore == m_txType)
            {
                // Runs every statement and ignores how many rows each one changed.
                helper.BulkInsert(m_statements);
                return true;
            }

            // None runs nothing.
            return false;
        }
    }
}
