namespace Rendazo.DalraNex.Services
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Globalization;
	using System.Linq;
	using System.Text;

	using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
	using Rendazo.DalraNex.Services.Interfaces;
	using Rendazo.DalraNex.Services.PocoEntities;
	using Rendazo.Utils.Classes;
	using Rendazo.Utils.Interfaces;

	/// <summary>
	/// Klasse um die Dauer von Methoden zu speichen und anzeigen zu lassen
	/// </summary>
	public class PerformanceTracker : IPerformanceTracker
	{
		#region private members
		/// <summary>
		/// One running stopwatch per id; it is removed again when stopped.
		/// </summary>
		private readonly Dictionary<string, Stopwatch> _stopwatches;
		/// <summary>
		/// Measurements wait here until Save writes them to the database.
		/// </summary>
		private readonly List<LogItem> _logItems;
		#endregion

		#region konstruktoren

		#region public PerformanceTracker()
		public PerformanceTracker()
		{
			this._stopwatches = new Dictionary<string, Stopwatch>();
			this._logItems = new List<LogItem>();
		}
		#endregion

		#endregion
		#region public methods


		#region void Start(string id)
		/// <summary>
		/// Start-Methode für den internen Stopwatch entsprechend des IDs
		/// </summary>
		public void Start(string id)
		{
			try
			{
				// Timing failures are only logged so the measured operation is never disturbed.
				this.StartImpl(id);
			}
			catch (Exception ex)
			{
				DefaultLogging.Log(ex);
			}
		} 
		#endregion


		#region void Stop(string id, bool showHint)
		/// <summary>
		/// Stoppt die Zeit und speichert den Log
		/// </summary>
		public void Stop(string id, bool showHint)
		{
			try
			{
				this.StopImpl(id, showHint);
			}
			catch (Exception ex)
			{
				DefaultLogging.Log(ex);
			}
		}
		#endregion

		#region public void Save(IUnitOfWork defaultUnitOfWork)

		/// <summary>
		/// Speichert alle Einträge die zuvor im Cache gelandetet sind, somit werden diese in die DB geschrieben
		/// </summary>
		public void Save(IUnitOfWork defaultUnitOfWork)
		{
			try
			{
				this.SaveImpl(defaultUnitOfWork);
			}
			catch (Exception ex)
			{
				DefaultLogging.Log(ex);
			}
		}

		#endregion

		#region string GetPerformanceInfo(IUnitOfWork unitOfWork)
		/// <summary>
		/// Gibt den Inhalt aller Performance-Einträge als 1 langer String aus
		/// </summary>
		public string GetPerformanceInfo(IUnitOfWork unitOfWork)
		{
			// Without a unit of work the result is an empty string, not an exception.
			if (unitOfWork == null)
			{
				return string.Empty;
			}

			try
			{
				var builder = new StringBuilder();

				var groupedIds = unitOfWork.GetRepository<PerformanceLog>()
							.GetAll().GroupBy(p => p.Key);
				foreach (var performanceLogs in groupedIds)
				{
					var logItems = performanceLogs.OrderByDescending(p => p.Datum);
					var lastLog = logItems.FirstOrDefault();
					if (lastLog != null)
					{
						// The average covers only the 10 newest entries, while Min and Max cover
						// every entry for the key.
						var avg = logItems.Take(10).Average(t => t.Seconds);
						if (avg != null)
						{
							var min = logItems.Min(p => p.Seconds);
							if (min != null)
							{
								var max = logItems.Max(p => p.Seconds);

								if (max != null)
								{
									// Each key gives one entry "Key=Last:… Average:… Min:…
									// Max:…;", zero-padded to six digits, e.g. "Import=Last:001500
									// Average:001200 Min:000800 Max:002000".
									builder.AppendFormat(
										CultureInfo.InvariantCulture,
										"{0}=Last:{1:000000} Average:{2:000000} Min:{3:000000} Max:{4:000000};",
										performanceLogs.Key,
										lastLog.Seconds,
										avg,
										min,
										max);
								}
							}
						}
					}
				}

				// Removes the separator after the last entry.
				return builder.ToString().TrimEnd(';');
			}
			catch (Exception)
			{
				// Any read failure gives an empty string instead of partial text.
				return string.Empty;
			}
		}

		#endregion

		#region decimal GetAverageFromLast10Calls(string id, IUnitOfWork unitOfWork)

		/// <summary>
		/// Prüft anhand des ID welchen Durchschnitt es von den lasten 10 Anweisungen gegeben hat
		/// </summary>
		public decimal GetAverageFromLast10Calls(string id, IUnitOfWork unitOfWork)
		{
			if (unitOfWork == null)
			{
				return decimal.Zero;
			}

			try
			{
				return unitOfWork.GetRepository<PerformanceLog>()
					.Where(p => p.Key == id).OrderByDescending(p => p.Datum).Take(10).Average(t => t.Seconds) ?? decimal.Zero;
			}
			catch (Exception)
			{
				return decimal.Zero;
			}
		}

		#endregion
		#endregion

		#region private methods

		#region void StartImpl(string id)
		private void StartImpl(string id)
		{
			// Starting an id that is already running restarts its stopwatch from zero.
			if (this._stopwatches.ContainsKey(id))
			{
				this._stopwatches[id].Restart();
				return;
			}

			var watch = new Stopwatch();
			this._stopwatches.Add(id, watch);
			watch.Start();
		} 
		#endregion

		#region void StopImpl(string id, bool showHint)
		private void StopImpl(string id, bool showHint)
		{
			// Stop without a matching Start records nothing.
			if (!this._stopwatches.ContainsKey(id))
			{
				return;
			}

			var watch = this._stopwatches[id];
			watch.Stop();

			// The value stored is in milliseconds even though the field is called Seconds.
			Log(id, watch.ElapsedMilliseconds);
			this._stopwatches.Remove(id);

			if (showHint)
			{
				this.ShowHint(id);
			}
		}
		#endregion

		#region void Save(IUnitOfWork defaultUnitOfWork)
		private void SaveImpl(IUnitOfWork defaultUnitOfWork)
		{
			// Running stopwatches are dropped, so their measurements are lost once Save runs.
			this._stopwatches.Clear();

			var logRepo = defaultUnitOfWork.GetRepository<PerformanceLog>();

			foreach (var logItem in this._logItems)
			{
				var log = logRepo.CreateObject();
				log.Datum = logItem.DateTime;
				log.Key = logItem.Id;
				log.Seconds = logItem.Seconds;
				logRepo.Add(log);
			}

			defaultUnitOfWork.Save();
			// The cache is emptied only after the database save, so a failed save keeps the
			// entries for the next attempt.
			this._logItems.Clear();
		}
		#endregion

		#region void Log(string id, long seconds)
		/// <summary>
		/// Legt die Aufwanddauer im Log ab
		/// </summary>
		private void Log(string id, long milliseconds)
		{
			LogItem item = new LogItem
			{
				DateTime = DateTime.Now, 
				Id = id,
				Seconds = (int)milliseconds
			};

			this._logItems.Add(item);
		}
		#endregion

		#region void ShowHint(string id)
		private void ShowHint(string id)
		{
			
			this.CheckShowHint(id);
		}
		#endregion

		#region bool CheckShowHint(string id)
		/// <summary>
		/// Prüft ob der letzte Wert größer gleich 20 Sekunden ist
		/// und ob es in der letzten Woche bereits einen Wert von mindestens 20 Sekunden gab
		/// </summary>
		private bool CheckShowHint(string id)
		{
			try
			{
				var lastLogItem = this._logItems.LastOrDefault(l => l.Id == id);
				// 20*1000 = 20 seconds in milliseconds, the same unit stored in Seconds.
				if (lastLogItem == null || lastLogItem.Seconds < (20*1000))
				{
					return false;
				}

				// Checks for another slow run of at least 20 seconds within the past seven days.
				return DataProviderContainer.DefaultUnitOfWork.GetRepository<PerformanceLog>().GetAll().Any(p => p.Key == id &&
					p.Datum >= DateTime.Today.AddDays(-7) && p.Seconds >= (20 * 1000));
			}
			catch (Exception)
			{
				return false;
			}
		}
		#endregion
		#endregion

		#region class LogItem 
		/// <summary>
		/// Speichert eine Anweisung solange bis diese in die DB geschrieben wird
		/// </summary>
		private class LogItem
		{
			public DateTime DateTime { get; set; }
			public string Id { get; set; }
			public int Seconds { get; set; }
		}
		#endregion
	}
}
