// Stand-in for the MeinGeld host's filter bar (Rendazo.MeinGeld.Services.FilterService): the vehicle selector.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Rendazo.MeinGeld.Services.FilterService.FilterBar;
using Rendazo.MeinGeld.Services.PocoEntities;

namespace Rendazo.MeinGeld.Services.FilterService.FilterBar
{
    public enum FilterTypes
    {
        Fahrzeug
    }

    /// <summary>Ein Eintrag der Fahrzeugauswahl.</summary>
    public class FahrzeugWithKraftstoff
    {
        public FahrzeugWithKraftstoff(VDAutoTyp fahrzeug)
        {
            Fahrzeug = fahrzeug;
        }

        public VDAutoTyp Fahrzeug { get; }

        public string Bezeichnung => Fahrzeug?.Name;

        public override bool Equals(object obj) => obj is FahrzeugWithKraftstoff other && other.Fahrzeug == Fahrzeug;

        public override int GetHashCode() => Fahrzeug?.GetHashCode() ?? 0;

        public override string ToString() => Bezeichnung;
    }

    public class FilterBarItemChangedEventArgs : EventArgs
    {
        public FilterBarItemChangedEventArgs(FilterTypes filterType, object selectedItem)
        {
            FilterType = filterType;
            SelectedItem = selectedItem;
        }

        public FilterTypes FilterType { get; }

        public object SelectedItem { get; }
    }
}

namespace Rendazo.MeinGeld.Services.FilterService.ViewModels
{
    /// <summary>Die Filterleiste: Auswahl des Fahrzeugs.</summary>
    public class FilterBarViewModel : INotifyPropertyChanged
    {
        private IEnumerable<VDAutoTyp> _fahrzeuge = Enumerable.Empty<VDAutoTyp>();
        private FahrzeugWithKraftstoff _selectedFahrzeug;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<FilterBarItemChangedEventArgs> FilterBarItemChanged;

        public bool IsActive { get; set; }

        /// <summary>Die auswählbaren Fahrzeuge.</summary>
        public IEnumerable<FahrzeugWithKraftstoff> Fahrzeuge => _fahrzeuge.Select(f => new FahrzeugWithKraftstoff(f)).ToList();

        /// <summary>Das ausgewählte Fahrzeug; eine Auswahl in der Leiste löst FilterBarItemChanged aus.
        /// Die Leiste selbst wählt kein Fahrzeug ab (null, während die Liste neu gefüllt wird).</summary>
        public FahrzeugWithKraftstoff SelectedFahrzeug
        {
            get => _selectedFahrzeug;
            set
            {
                if (value != null)
                {
                    SetFilter(FilterTypes.Fahrzeug, value.Fahrzeug, true);
                }
            }
        }

        /// <param name="fahrzeuge">Die Fahrzeuge, aus denen gewählt wird.</param>
        /// <param name="withKraftstoff">Ob auch nach Kraftstoffen gefiltert wird (hier nicht angeboten).</param>
        public void InitFahrzeugFilterBarItem(IEnumerable<VDAutoTyp> fahrzeuge, bool withKraftstoff)
        {
            _fahrzeuge = fahrzeuge ?? Enumerable.Empty<VDAutoTyp>();
            OnPropertyChanged(nameof(Fahrzeuge));
        }

        public void SetFilter(FilterTypes filterType, object item, bool fromUser)
        {
            var selected = item is VDAutoTyp fahrzeug ? new FahrzeugWithKraftstoff(fahrzeug) : null;
            _selectedFahrzeug = selected;
            OnPropertyChanged(nameof(Fahrzeuge));
            OnPropertyChanged(nameof(SelectedFahrzeug));
            FilterBarItemChanged?.Invoke(this, new FilterBarItemChangedEventArgs(filterType, selected));
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
