using System;
using System.Collections.Generic;
using Rendazo.MeinGeld.Services.Base.BaseViewModel;
using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.MeinGeld.Services.PocoEntitiesInterfaces;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.ViewModel
{
    /// <summary>
    /// Basis des Tankbeleg-Dialogs (noch nicht umgesetzt: nur die Mitglieder, die die Aufrufer verwenden).
    /// </summary>
    public abstract class TankbelegBaseViewModel : DialogBaseViewModel
    {
        protected TankbelegBaseViewModel(bool isNew, bool forMobse)
        {
            IsNew = isNew;
            ForMobse = forMobse;
        }

        public bool IsNew { get; }

        public bool ForMobse { get; }

        public VDAutoTyp SelectedFahrzeug { get; set; }

        public DateTime Tankdatum { get; set; }

        public string Uhrzeit { get; set; }

        public decimal KilometerStand { get; set; }

        public decimal Trip { get; set; }

        public decimal Liter { get; set; }

        public decimal Rechnungsbetrag { get; set; }

        public decimal PreisProLiter { get; set; }

        public int? Kraftstoff { get; set; }

        public Adresse Tankstelle { get; set; }

        public string Notizen { get; set; }

        public VDAutoBenzin LastTankbeleg { get; protected set; }

        public int? EditedTankbelegId { get; protected set; }

        public bool ShowUhrzeitWarning { get; set; }

        public string UhrzeitWarningText { get; set; }

        public virtual void Init(IEnumerable<VDAutoTyp> fahrzeuge, VDAutoTyp fahrzeug) => throw new NotImplementedException();

        public DateTime GetTankdatum() => throw new NotImplementedException();

        public void SetTrip(decimal trip) => throw new NotImplementedException();

        public void SetKilometerStand(decimal kilometerStand) => throw new NotImplementedException();

        public void SetLastTankbeleg() => throw new NotImplementedException();

        public void ResetUhrzeitWarning() => throw new NotImplementedException();

        protected abstract void UpdateUhrzeitWarning();

        protected void RaiseMoveFocus(string name) => throw new NotImplementedException();

        public void SetData(ITankbeleg tankbeleg, int id, bool isEdit) => throw new NotImplementedException();

        public void AssignData(VDAutoBenzin tankbeleg) => throw new NotImplementedException();

        protected abstract IEnumerable<Adresse> GetEmpfaenger();

        protected abstract Waehrung GetHauswaehrung();

        /// <summary>
        /// Prüft, ob ein Beleg zum vorherigen Gesamtkilometerstand passt (vorheriger Stand + Trip = Gesamtkilometer).
        /// </summary>
        protected bool CheckIfKonsistent(decimal trip, decimal kilometerGesamt, decimal? lastKilometerGesamt)
        {
            return lastKilometerGesamt.HasValue && lastKilometerGesamt.Value + trip == kilometerGesamt;
        }

        protected virtual void ShowBankverbindungSucheDialog(object obj) => throw new NotImplementedException();
    }
}
