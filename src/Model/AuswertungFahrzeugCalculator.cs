/*
 * Answers each vehicle evaluation request by handing it to a matching calculator object, together
 * with a calculation engine that exists only for that one request. Each public method first stores
 * a new FahrzeugVerwaltungCalcEngine in CalcEngine, then builds its calculator and passes it the
 * engine, the vehicle id and the optional date bounds. It sets the property back to null in a
 * finally block. Between requests the instance therefore holds no engine and carries no state.
 */
using Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Model.SpecialCalculators;
using Rendazo.MeinGeld.Services.Auswertung.Interfaces.Fahrzeuge;
using System;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Model
{
    public class AuswertungFahrzeugCalculator : IAuswertungFahrzeugCalculator
    {
        #region Properties
        /// <summary>
        /// Holds an engine only between the InitCalcEngine and ResetCalcEngine calls of a single
        /// Get method, and is null at all other times.
        /// </summary>
        private FahrzeugVerwaltungCalcEngine CalcEngine { get; set; } = null;
        #endregion // Properties

        #region IAuswertungFahrzeugCalculator Members

        public IAuswertungFahrzeugeCollectedData GetBenzinpreisEntwicklung(int fahrzeugId, DateTime? min, DateTime? max, bool isKraftstoff)
        {
            // Called before the try block, so if creating the engine throws, the finally block is
            // not reached and the calculator is never built.
            InitCalcEngine();
            try
            {
                var calc = new BenzinpreisEntwicklungCalculator();
                return calc.GetData(CalcEngine, fahrzeugId, min, max, isKraftstoff);
            }
            finally
            {
                // Runs whether the calculator returns or throws, so the engine is dropped at the
                // end of every completed call.
                ResetCalcEngine();
            }
        }

        public IAuswertungFahrzeugeCollectedData GetMonatlicheFahrleistung(int fahrzeugId, DateTime? min, DateTime? max)
        {
            InitCalcEngine();
            try
            {
                var calc = new MonatlicheFahrleistungCalculator();
                return calc.GetData(CalcEngine, fahrzeugId, min, max);
            }
            finally
            {
                ResetCalcEngine();
            }
        }

        public IAuswertungFahrzeugeCollectedData GetTaeglicheFahrleistung(int fahrzeugId, DateTime? min, DateTime? max)
        {
            InitCalcEngine();
            try
            {
                // Unlike the other calculators, this one takes a constructor argument, here true.
                var calc = new TaeglicheFahrleistungCalculator(true);
                return calc.GetData(CalcEngine, fahrzeugId, min, max);
            }
            finally
            {
                ResetCalcEngine();
            }
        }

        public IAuswertungFahrzeugeCollectedData GetMonatlicheKosten(int fahrzeugId, DateTime? min, DateTime? max)
        {
            InitCalcEngine();
            try
            {
                var calc = new MonatlicheKostenCalculator();
                return calc.GetData(CalcEngine, fahrzeugId, min, max);
            }
            finally
            {
                ResetCalcEngine();
            }
        }

        public IAuswertungFahrzeugeCollectedData GetVerbrauchPro100Km(int fahrzeugId, DateTime? min, DateTime? max)
        {
            InitCalcEngine();
            try
            {
                var calc = new Verbrauchpro100Calculator();
                return calc.GetData(CalcEngine, fahrzeugId, min, max);
            }
            finally
            {
                ResetCalcEngine();
            }
        }

        public IAuswertungFahrzeugeCollectedData GetVerbrauchsuebersicht(int fahrzeugId, DateTime? min, DateTime? max)
        {
            InitCalcEngine();
            try
            {
                var calc = new VerbrauchsuebersichtCalculator();
                return calc.GetData(CalcEngine, fahrzeugId, min, max);
            }
            finally
            {
                ResetCalcEngine();
            }
        }
        #endregion  // IAuswertungFahrzeugCalculator Members

        #region Calc Engine
        private void InitCalcEngine()
        {
            // A fresh engine per request means results cannot depend on an earlier request.
            CalcEngine = new FahrzeugVerwaltungCalcEngine();
        }
        private void ResetCalcEngine()
        {
            // Clearing the reference leaves the engine to the garbage collector once the
            // calculator no longer holds it.
            CalcEngine = null;
        }
        #endregion // Calc Engine
    }
}
