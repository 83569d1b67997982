/*
 * Buffers kiosk events in memory, sends them to the health service in batches on a timer, and
 * keeps unsent events in a JSON file between Stop and Start. AddEvent appends to the list, and the
 * timer path OnTimer, Unload, PerformUnload drains it, releasing the lock around each send. Stop
 * saves the list and disarms the timer; Start reloads and deletes the file, then arms the timer.
 * All list access goes through one write lock taken with a timeout.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Health;
using Brarito.Rental.Model.KioskEvents;
using Brarito.Rental.Services.Configuration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Brarito.Rental.Services.KioskEvents
{
	public class KioskEventService : IKioskEventService
	{
		/// <summary>
		/// Built without a due time, so it stays idle until Start calls Change; Stop sets it back
		/// to infinite.
		/// </summary>
		private Timer _changeTimer;
		/// <summary>
		/// 1 while an OnTimer pass runs, 0 otherwise; set with Interlocked so overlapping callbacks
		/// skip instead of unloading twice.
		/// </summary>
		private int _inRefresh;
		private List<KioskEvent> _kioskEvents = new List<KioskEvent>();
		private ReaderWriterLockSlim _lock = new ReaderWriterLockSlim( LockRecursionPolicy.NoRecursion );
		private int _lockTimeout = 3000;
		/// <summary>
		/// kioskevents.json under the engine's data path; written on Stop, read and deleted on
		/// Start.
		/// </summary>
		private string _kioskEventsFileName;
		private IStoreManager _storeManagerService;

		public KioskEventService(IStoreManager storeManagerService)
		{
			_storeManagerService = storeManagerService;
			string dataPath = ServiceLocator.Instance.GetService<IEngineApplication>().DataPath;
			_kioskEventsFileName = Path.Combine( dataPath, "kioskevents.json" );

			if (_changeTimer == null)
			{
				_changeTimer = new Timer( o =>
				{
					OnTimer();
				} );
			}
		}

		/// <summary>
		/// If the lock is not taken within the timeout, the event is dropped and only an error is
		/// logged.
		/// </summary>
		public void AddEvent(KioskEvent kioskEvent)
		{

			if (!_lock.TryEnterWriteLock( _lockTimeout ))
			{
				LogHelper.Instance.LogError( $"{nameof( KioskEventService )}.{nameof( AddEvent )}",
					"TryEnterWriteLock timeout expired prior to acquiring the lock." );
				return;
			}

			try
			{
				_kioskEvents.Add(kioskEvent);
                // Logging failures are swallowed so an event already added is not reported as a
                // failed add.
                try
                {
                    LogHelper.Instance.Log($"{nameof(KioskEventService)}.{nameof(AddEvent)} - {kioskEvent.ToJson().ToPrettyJson()}");
                }
                catch
                { }
			}
			catch (Exception ex)
			{
				LogHelper.Instance.LogException( $"{nameof( KioskEventService )}.{nameof( AddEvent )} - an exception occurred.", ex );
			}
			finally
			{
				_lock.ExitWriteLock();
			}
		}

		public void Start()
		{
			try
			{
				LogHelper.Instance.Log( $"{nameof( KioskEventService )}.Start" );

				Load();

				// Minutes between unloads, clamped below to 3..720, so a configured 1 becomes 3
				// and 1000 becomes 720.
				int unloadInterval = Configuration.Configuration.Instance.Current.KioskHealth.KioskEventsUnloadInterval;
				LogHelper.Instance.Log( "KioskEventService Config - KioskEventUnloadInterval - {0} minutes", unloadInterval );
				
				//Clamp value
				if (unloadInterval < 3)
				{
					unloadInterval = 3;
				}

				//12 hours
				if (unloadInterval > 720)
				{
					unloadInterval = 720;
				}
				// Start off at random minute seconds and random minutes in the next N minutes, 
				// after which perform on a configured interval.
				var r = new Random();
				// Random.Next excludes its upper bound, so seconds is 0..58 and minutes is
				// 1..unloadInterval-1; with an interval of 60 the first unload comes 1 to 59
				// minutes after Start, then every 60 minutes.
				int seconds = r.Next(0, 59);
				int minutes = r.Next( 1, unloadInterval );
				_changeTimer.Change( new TimeSpan( 0, minutes, seconds ), new TimeSpan( 0, unloadInterval, 0 ) );
				LogHelper.Instance.Log( "KioskEventService.Start - Unload timer set to start in {0}:{1} and to run again in {2}:00 ",
					minutes, seconds, unloadInterval );
			}
			catch (Exception ex)
			{
				LogHelper.Instance.LogException( $"{nameof( KioskEventService )}.Start - an exception occurred.", ex );
			}
		}

		public void Stop()
		{
			try
			{
				LogHelper.Instance.Log( $"{nameof( KioskEventService )}.Stop" );
				Save();
				_changeTimer.Change( -1, -1 );
			}
			catch (Exception ex)
			{
				LogHelper.Instance.LogException( $"{nameof( KioskEventService )}.Stop - an exception occurred.", ex );
			}
		}

		public void Restart()
		{
			Stop();
			Start();
		}

        #region Private Methods

        private void OnTimer()
		{
			// CompareExchange sets the flag only if it was 0; a callback finding 1 returns, since
			// timer callbacks can overlap when an unload outlasts the period.
			if (Interlocked.CompareExchange( ref _inRefresh, 1, 0 ) == 1)
			{
				LogHelper.Instance.Log( $"{nameof( KioskEventService )}.Refresh - exiting already in OnTimer" );
				return;
			}

			try
			{
				Unload();
			}
			finally
			{
				_inRefresh = 0;
			}
		}

		/// <summary>
		/// PerformUnload expects the write lock held on entry and holds it again on return, so this
		/// ExitWriteLock stays balanced.
		/// </summary>
		private void Unload()
		{
			if (!_lock.TryEnterWriteLock( _lockTimeout ))
			{
				LogHelper.Instance.LogError( $"{nameof( KioskEventService )}.{nameof( Unload )}",
					"TryEnterWriteLock timeout expired prior to acquiring the lock." );
				return;
			}

			try
			{
				PerformUnload();
			}
			finally
			{
				_lock.ExitWriteLock();
			}
		}

		private void PerformUnload()
		{
			IHealthServices hs = ServiceLocator.Instance.GetService<IHealthServices>();

			// Without the health service nothing is sent and the events stay for the next pass.
			if (hs == null)
			{
				LogHelper.Instance.Log( "KioskEventService.PerformUnload - IHealthServices was not found" );
				return;
			}

			LogHelper.Instance.Log( "KioskEventService.PerformUnload - unloading all {0} events to send to kiosk services", _kioskEvents.Count );

			// Events go out 20 at a time; 45 pending events are sent as 20, 20 and 5.
			int batchsize = 20;

			// The count is re-read under the lock each pass, so events added by AddEvent during a
			// send are drained in this loop.
			while (_kioskEvents.Count > 0)
			{
				try
				{
					// Get a kiosk event to send
					var batchToSend = _kioskEvents.Take(batchsize).ToList();
					// Remove the events now so no dupes if the value was changed by another thread
					_kioskEvents.RemoveRange(0, batchToSend.Count());
					// The write lock is released while the batch is sent, so AddEvent calls do not
					// wait on the health service.
					_lock.ExitWriteLock();
					try
					{
						hs.SendKioskEvents( _storeManagerService.KioskId, batchToSend );
					}
					finally
					{
						// Retaken in finally even when sending throws, so the catch and the
						// caller's ExitWriteLock run with the lock held.
						_lock.EnterWriteLock();
					}
					LogHelper.Instance.Log( $"{nameof( KioskEventService )}.PerformUnload - unloading {batchToSend.Count()} events" );
				}
				catch (Exception ex)
				{
					LogHelper.Instance.LogException( $"{nameof( KioskEventService )}.PerformUnload - an exception occurred unloading events, clearing all events.", ex );
					// On failure the whole remaining list is discarded, including events not yet
					// batched.
					_kioskEvents.Clear();
				}
			}
		}

		/// <summary>
		/// Save the event list to a local file.
		/// </summary>
		private void Save()
		{
			// On a lock timeout nothing is written and the events stay in memory.
			if (!_lock.TryEnterWriteLock( _lockTimeout ))
			{
				LogHelper.Instance.LogError( $"{nameof( KioskEventService )}.{nameof( Save )}",
					"TryEnterWriteLock timeout expired prior to acquiring the lock." );
				return;
			}

			try
			{
				WriteData( _kioskEvents );
				// Once they are saved, we can clear the in-memory list, otherwise they'll be sent twice if restarted.
				_kioskEvents.Clear();
			}
			finally
			{
				_lock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Load the event list from a local file.
		/// </summary>
		private void Load()
		{
			if (!_lock.TryEnterWriteLock( _lockTimeout ))
			{
				LogHelper.Instance.LogError( $"{nameof( KioskEventService )}.{nameof( Load )}",
					"TryEnterWriteLock timeout expired prior to acquiring the lock." );
				return;
			}

			try
			{
				var list = ReadData();

				if (list != null)
				{
					list.ForEach( item =>
					{
						_kioskEvents.Add( item );
					} );

					LogHelper.Instance.Log( $"{nameof( KioskEventService )}.{nameof( Load )} - count {list.Count}" );
				}

				// The file is deleted whether or not it was read, so loaded events live only in
				// memory until the next Save.
				DeleteData();
			}
			finally
			{
				_lock.ExitWriteLock();
			}
		}

		private void WriteData(List<KioskEvent> data)
		{
			try
			{
				// Avoid creation of file with empty array
				if (data.Count == 0)
				{
					// An empty list removes any earlier file instead of writing an empty array, so
					// a later Load finds none.
					DeleteData();
					return;
				}

				LogHelper.Instance.Log($"{nameof(KioskEventService)}.{nameof(WriteData)} = Writing events - count {data.Count}");
				string serialized = Core.ObjectExtensions.ToJson( data );
				byte[] encodedBytes = Encoding.ASCII.GetBytes( serialized );
				File.WriteAllBytes( _kioskEventsFileName, encodedBytes );
			}
			catch (Exception ex)
			{
				LogHelper.Instance.LogException( $"{nameof( KioskEventService )}.{nameof( WriteData )} - an exception occurred writing {_kioskEventsFileName}.", ex );
			}
		}

		private List<KioskEvent> ReadData()
		{
			try
			{
				if (!File.Exists( _kioskEventsFileName ))
				{
					return null;
				}

				byte[] bytes = File.ReadAllBytes( _kioskEventsFileName );
				return Encoding.ASCII.GetString( bytes ).ToObject<List<KioskEvent>>();
			}
			catch (Exception ex)
			{
				LogHelper.Instance.LogException( $"{nameof( KioskEventService )}.{nameof( ReadData )} - an exception occurred reading {_kioskEventsFileName}.", ex );
			}

			return null;
		}

		private void DeleteData()
		{
			try
			{
				if (File.Exists( _kioskEventsFileName ))
				{
					File.Delete( _kioskEventsFileName );
				}
			}
			catch (Exception ex)
			{
				LogHelper.Instance.LogException( $"{nameof( KioskEventService )}.{nameof( DeleteData )} - an exception occurred deleting {_kioskEventsFileName}.", ex );
			}
		}

        #endregion Private Methods
    }
}
