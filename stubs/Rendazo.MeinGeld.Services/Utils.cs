// Stand-in for the MeinGeld host's Rendazo.Utils: logging, rounding, the dispatcher helper and the publish/subscribe container.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Threading;

namespace Rendazo.Utils.Classes
{
    public enum RendazoLoggingCategory
    {
        Info,
        Error
    }

    public static class DefaultLogging
    {
        public static void Log(Exception exception)
        {
            Trace.WriteLine(exception.ToString(), RendazoLoggingCategory.Error.ToString());
        }

        public static void Log(RendazoLoggingCategory category, string message)
        {
            Trace.WriteLine(message, category.ToString());
        }
    }

    /// <summary>Führt Aktionen später auf dem Dispatcher des aktuellen Threads aus.</summary>
    public class DispatcherManager
    {
        public void BeginExecute(Action action, DispatcherPriority priority, bool logExceptions = false)
        {
            Dispatcher.CurrentDispatcher.BeginInvoke(priority, new Action(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex) when (logExceptions)
                {
                    DefaultLogging.Log(ex);
                }
            }));
        }
    }
}

namespace Rendazo.Utils.Classes.Extensions
{
    public static class RoundExtensions
    {
        /// <summary>Rundet kaufmännisch (0,5 von null weg) auf die angegebene Anzahl Stellen.</summary>
        public static decimal DoRound(this decimal value, int digits = 0)
        {
            return Math.Round(value, digits, MidpointRounding.AwayFromZero);
        }

        public static double DoRound(this double value, int digits = 0)
        {
            return Math.Round(value, digits, MidpointRounding.AwayFromZero);
        }
    }
}

namespace Rendazo.Utils.Interfaces
{
    public class PublishArgs
    {
    }

    public interface ISubscriber
    {
        void SubscriberProc(PublishArgs args);
    }

    public interface ISubscriberListContainer
    {
        void Register<T>(ISubscriber subscriber, uint priority) where T : PublishArgs;

        void Unregister(ISubscriber subscriber);

        void Publish(PublishArgs args);
    }

    /// <summary>Ruft bei Publish jeden Abonnenten des Argumenttyps auf, nach Priorität.</summary>
    public class SubscriberListContainer : ISubscriberListContainer
    {
        private readonly List<Tuple<Type, ISubscriber, uint>> _subscribers = new List<Tuple<Type, ISubscriber, uint>>();

        public void Register<T>(ISubscriber subscriber, uint priority) where T : PublishArgs
        {
            _subscribers.Add(Tuple.Create(typeof(T), subscriber, priority));
        }

        public void Unregister(ISubscriber subscriber)
        {
            _subscribers.RemoveAll(s => s.Item2 == subscriber);
        }

        public void Publish(PublishArgs args)
        {
            foreach (var subscriber in _subscribers.Where(s => s.Item1.IsInstanceOfType(args)).OrderBy(s => s.Item3).ToList())
            {
                subscriber.Item2.SubscriberProc(args);
            }
        }
    }
}
