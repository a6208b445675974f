using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.Interfaces.Prognose;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.DalraNex.Services.PocoEntities.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

namespace Rendazo.DalraNex.Services.Prognose
{
	public abstract class PrognoseWorker : IPrognoseWorker
	{
		static protected Kategorie KategorieKeine { get; } = new Kategorie { BaumID = -1, KategorieID = 0, Kategoriename = "Keine" };
		static protected Kategorie KategorieSumme { get; } = new Kategorie { BaumID = -1, KategorieID = -1, Kategoriename = "" };
		static protected Kategorie KategorieOhneNamen { get; } = new Kategorie { BaumID = -1, KategorieID = -2, Kategoriename = "" };

		public PrognoseBuchungType PrognoseBuchungType { get; private set; }
		protected DateTime Today { get; private set; }
		protected IWorkerCache WorkerCache { get; set; }


		IUnitOfWork _unitOfWork;

		public IUnitOfWork UnitOfWork
		{
			get { return _unitOfWork; }
			set
			{
				// Assigning the same session again returns early, so handlers are not attached
				// twice and the cache is not invalidated for nothing.
				if (ReferenceEquals(_unitOfWork, value))
					return;
				if (_unitOfWork != null)
				{
					// Detach before switching, so disposing the old session cannot clear the new
					// one.
					_unitOfWork.Disposing -= UnitOfWorkOnDisposing;
					UnitOfWorkUnregister();
				}
				_unitOfWork = value;
				if (_unitOfWork != null)
				{
					_unitOfWork.Disposing += UnitOfWorkOnDisposing;
					UnitOfWorkRegister();
				}
			}
		}

		protected virtual void UnitOfWorkRegister()
		{
			InvalidateCache();
		}

		protected virtual void UnitOfWorkUnregister()
		{
			InvalidateCache();
		}

		void UnitOfWorkOnDisposing(IUnitOfWork unitOfWork)
		{
			// Going through the setter detaches the handler and runs UnitOfWorkUnregister, which
			// invalidates the cache.
			UnitOfWork = null;
		}

		/// <summary>
		/// Worker sind singletons, so dass keine Nutzdaten gespeichert werden, nur Hilfsdaten wie BaumIDs.
		/// </summary>
		protected PrognoseWorker()
		{
			// Overrides of CreateWorkerCache and ProvidePrognoseBuchungType run here, before any
			// derived constructor body, so they must not rely on derived fields.
			Init();
		}

		private void Init()
		{
			Today = DateTime.Today;
			WorkerCache = CreateWorkerCache();
			PrognoseBuchungType = ProvidePrognoseBuchungType();
		}

		protected virtual IWorkerCache CreateWorkerCache()
		{
			return new WorkerCache();
		}

		public IEnumerable<IPrognoseBuchung> GetData(PrognoseParameter parameter, IEnumerable<IPrognoseBuchung> collectedBuchungen)
		{
			// Workers are long-lived singletons, so the date is refreshed on every call to follow
			// a day change; rows cached on an earlier day were chosen by that day's date.
			if (Today != DateTime.Today)
			{
				Today = DateTime.Today;
				WorkerCache.Invalidate();
			}
			var konten = parameter.AktiveKonten;
			// Without any data for these accounts, an empty list is returned and no update is
			// made.
			if (!AnyDataAvailable(konten))
				return new List<IPrognoseBuchung>();
			// Data is reloaded only when the cache does not cover these accounts up to the end
			// date.
			if (!IsValid(konten, parameter.EndDate))
				UpdateData(konten, parameter.EndDate, collectedBuchungen);
			var buchungen = GetBuchungen(konten, parameter.EndDate);
			return PrepareData(buchungen, parameter);
		}

		protected abstract void UpdateData(IList<IPrognoseKonto> konten, DateTime untilDate, IEnumerable<IPrognoseBuchung> collectedBuchungen);
		protected abstract IList<IPrognoseBuchung> PrepareData(IList<IAuswertungBuchung> buchungen, PrognoseParameter parameter);

		public abstract bool AnyDataAvailable(IList<IPrognoseKonto> konten);

		/// <summary>
		/// Die angeforderten Konten wurden anhand der für diese im WorkerCache gespeicherten Informationen geprüft.
		/// </summary>
		protected virtual bool IsValid(IList<IPrognoseKonto> konten, DateTime untilDate)
		{
			return WorkerCache.IsValid(konten, untilDate);
		}

		/// <summary>
		/// Der WorkerCache wird gelöscht und der Worker mit allen daran hängenden Objekten neu berechnet.
		/// </summary>
		public void InvalidateCache()
		{
			// Worker neu berechnen
			WorkerCache.Invalidate();

			// Cache informieren
			if (Dispatcher.CurrentDispatcher.CheckAccess())
				PrognoseCache.WorkerDataChanged(PrognoseBuchungType);
			else
			{
				// Der PrognoseCache kann auch von einem anderen Thread aufgerufen werden.
				// UI Threads sollte das nicht stören, da durch das Invalidieren ohnehin nur
				// Hinweise/Requests ausgelöst werden, die im UI Thread laufen.
				Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => PrognoseCache.WorkerDataChanged(PrognoseBuchungType)));
			}
		}

		/// <summary>
		/// Damit Umsätze nicht jedes Mal neu gelesen werden müssen, werden die für den aktuellen Worker notwendigen
		/// Daten entsprechend gecached. Sie werden bei jedem Aufruf der Prognose mitgegeben, sofern die Prognose
		/// sich nicht selbst invalidiert.
		/// </summary>
		protected virtual IList<IAuswertungBuchung> GetBuchungen(IList<IPrognoseKonto> konten, DateTime untilDate)
		{
			return WorkerCache.GetCachedData(konten, untilDate).ToList();
		}

		/// <summary>
		/// Must be set before UnitOfWork is given a session, because registering calls
		/// InvalidateCache, which uses this cache.
		/// </summary>
		public IPrognoseCache PrognoseCache { get; set; }

		protected abstract PrognoseBuchungType ProvidePrognoseBuchungType();
	}
}
