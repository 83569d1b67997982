using System;
using System.Collections.Generic;
using Brarito.HAL.Core;

namespace Brarito.HAL.Controller.Framework
{
    /// <summary>
    /// A class that represents a HAL Counter.
    /// </summary>
    public sealed class Counter
    {
        /// <summary>
        /// The name of the counter.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// The value of the counter.
        /// </summary>
        public int Value
        {
            get;
            internal set;
        }

        /// <summary>
        /// Increments the counter by 1.
        /// </summary>
        internal void Increment()
        {
            // No bounds check; values past int.MaxValue wrap to negative.
            Value++;
        }

        /// <summary>
        /// Decrements the counter by 1.
        /// </summary>
        internal void Decrement()
        {
            Value--;
        }
    }

    /// <summary>
    /// The CounterManager provides a Singleton interface to Counters.
    /// Through this class you may check the existence of, query, create,
    /// increment, decrement or reset a Counter. The CounterManager provides
    /// the programmers a way to manipulate counters transparently, leaving
    /// data abstration to the CountersDBManager class.
    /// </summary>
    public sealed class CounterManager
    {
        /// <summary>
        /// Returns the singleton instance.
        /// </summary>
        public static CounterManager Instance
        {
            get
            {
                return Singleton<CounterManager>.Instance;
            }
        }

        /// <summary>
        /// A list of counter objects maintained in RAM.
        /// </summary>
        private Dictionary<String, Counter> Counters;

        /// <summary>
        /// Creates a new instance of the CounterManager.
        /// </summary>
        private CounterManager()
        {
            // Every stored counter is loaded once here; later reads are served from memory.
            Counters = new Dictionary<String, Counter>();
            List<Counter> counters = CountersDBManager.Instance.LoadCounters();
            foreach ( Counter counter in counters )
            {
                Counters[ counter.Name ] = counter;
            }
        }

        /// <summary>
        /// Determines if a counter exists by name.
        /// </summary>
        /// <param name="name">The name of the counter.</param>
        /// <returns>True, if it exists; otherwise false.</returns>
        public bool Exists( String name )
        {
            // All access is serialized on the instance so memory and the database stay in step.
            lock ( this )
            {
                // Exists never creates a counter, unlike Find.
                return FindInner( name, false ) == null ? false : true;
            }
        }

        /// <summary>
        /// Finds a counter and returns it. Or returns null if the counter is not found.
        /// </summary>
        /// <param name="name">The name of the counter.</param>
        /// <returns>The found counter or null.</returns>
        public Counter Find( String name )
        {
            lock ( this )
            {
                // Find creates a missing counter with value 0, so it returns null only when the
                // database insert fails.
                return FindInner( name, true );
            }
        }

        /// <summary>
        /// Finds a counter by name and increments it's value by 1. The updated object
        /// will be returned if found and updated. Null, will be returned otherwise.
        /// </summary>
        /// <param name="name">The name of the counter.</param>
        /// <returns>The updated counter or null.</returns>
        public Counter Increment( string name )
        {
            lock ( this )
            {
                try
                {
                    Counter counter = FindInner( name, true );
                    if ( counter == null )
                    {
                        return null;
                    }
                    counter.Increment();
                    // If the database write fails the value in memory has still changed, so memory
                    // and disk may differ until the next successful update.
                    return UpdateCounterInner( counter ) ? counter : null;
                }
                catch ( Exception ex )
                {
                    LogHelper.Instance.Log( String.Format( "FindAndIncrementCounter ( name = {0} ) caught an exception.", name ), ex );
                    return null;
                }
            }
        }

        /// <summary>
        /// Finds a counter by name and decrements it's value by 1. The updated object
        /// will be returned if found and updated. Null, will be returned otherwise.
        /// </summary>
        /// <param name="name">The name of the counter.</param>
        /// <returns>The updated counter or null.</returns>
        public Counter Decrement( string name )
        {
            lock ( this )
            {

                try
                {
                    Counter counter = FindInner( name, true );
                    if ( counter == null )
                    {
                        return null;
                    }
                    counter.Decrement();
                    return UpdateCounterInner( counter ) ? counter : null;
                }
                catch ( Exception ex )
                {
                    LogHelper.Instance.Log( String.Format( "FindAndDecrementCounter ( name = {0} ) caught an exception.", name ), ex );
                    return null;
                }
            }
        }

        /// <summary>
        /// A convenience method for the Reset() method that takes a counter object.
        /// </summary>
        /// <param name="counter">The counter to reset.</param>
        /// <returns>True if the operation succeeded; otherwise false.</returns>
        public bool ResetCounter( Counter counter )
        {
            lock ( this )
            {

                if ( counter == null )
                {
                    return false;
                }
                // A counter already at zero skips the database write.
                if ( counter.Value == 0 )
                {
                    return true;
                }
                counter.Value = 0;
                return UpdateCounterInner( counter );
            }
        }

        /// <summary>
        /// Finds a counter by name and resets it's value to 0. The updated object
        /// will be returned if found and updated. Null, will be returned otherwise.
        /// </summary>
        /// <param name="name">The name of the counter.</param>
        /// <returns>The reset counter or null.</returns>
        public Counter Reset( string name )
        {
            lock ( this )
            {

                Counter counter = FindInner( name, true );
                if ( counter == null )
                {
                    return null;
                }
                if ( counter.Value == 0 )
                {
                    return counter;
                }
                counter.Value = 0;
                return UpdateCounterInner( counter ) ? counter : null;
            }
        }

        /// <summary>
        /// An unlocked version of the Find method. Must only be called from
        /// within the class - oterwise all bets are off.
        /// </summary>
        /// <param name="name">The name of the counter object.</param>
        /// <param name="createIfNotFound">Instructieves to create the object if it doesn't exist.</param>
        /// <returns>A counter object or null.</returns>
        private Counter FindInner( string name, bool createIfNotFound )
        {
            if ( Counters.ContainsKey( name ) )
            {
                return Counters[ name ];
            }
            // If the counter doesn't exist we try and create it - based on the flag of course.
            if ( !createIfNotFound )
            {
                return null;
            }
            // The row is inserted before the entry is cached, so a failed insert leaves no cached
            // counter.
            Counter counter = CountersDBManager.Instance.InsertCounter( name, 0 );
            if ( counter != null )
            {
                Counters[ name ] = counter; // store in the in-memory store.
            }
            return counter;
        }

        /// <summary>
        /// A helper function that updates the state of a counter on disk. The
        /// private Counters collection is updated in the Find() method, so 
        /// there is no need to 'push' the data out to RAM after a value change.
        /// </summary>
        /// <param name="counter">The counter to update.</param>
        private bool UpdateCounterInner( Counter counter )
        {
            // The name is escaped because it is placed inside a SQL string literal.
            String query = String.Format( "UPDATE {0} SET VALUE = '{1}' WHERE NAME = '{2}'", CountersDBManager.Instance.CountersTableName, counter.Value, CountersDBManager.EscapeLiteral( counter.Name ) );
            return CountersDBManager.Instance.MakeUpdate( query );
        }
    }
}
