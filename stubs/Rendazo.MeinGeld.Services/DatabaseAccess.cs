// Stand-in for the MeinGeld host's Rendazo.MeinGeld.DatabaseAccess: the data provider container and an in-memory unit of work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rendazo.MeinGeld.DatabaseAccess.RepositoryInterfaces;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Services.PocoEntities;

namespace Rendazo.MeinGeld.DatabaseAccess.RepositoryInterfaces
{
    public interface IEntityRepository<T> : IEnumerable<T>
    {
        void Add(T entity);

        void Delete(T entity);

        IEnumerable<T> GetAll();

        int Count();

        T FirstOrDefault();

        T FirstOrDefault(Func<T, bool> predicate);
    }
}

namespace Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces
{
    public interface IUnitOfWork
    {
        IEntityRepository<T> GetRepository<T>() where T : PocoBase;

        T CreateObject<T>() where T : PocoBase, new();

        void Save();
    }

    /// <summary>Hält die Unit of Work der geöffneten Datei und die Dienste der Module.</summary>
    public static class DataProviderContainer
    {
        private static readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();

        public static IUnitOfWork DefaultUnitOfWork { get; set; }

        public static void Register<T>(T service)
        {
            Services[typeof(T)] = service;
        }

        public static void Unregister<T>()
        {
            Services.Remove(typeof(T));
        }

        public static T Resolve<T>()
        {
            return Services.TryGetValue(typeof(T), out var service) ? (T)service : default(T);
        }
    }
}

namespace Rendazo.MeinGeld.DatabaseAccess
{
    /// <summary>Unit of Work im Speicher: ein Repository je Entitätstyp.</summary>
    public class UnitOfWork : IUnitOfWork
    {
        private readonly Dictionary<Type, object> _repositories = new Dictionary<Type, object>();

        public IEntityRepository<T> GetRepository<T>() where T : PocoBase
        {
            if (!_repositories.TryGetValue(typeof(T), out var repository))
            {
                repository = new EntityRepository<T>(this);
                _repositories.Add(typeof(T), repository);
            }
            return (IEntityRepository<T>)repository;
        }

        public T CreateObject<T>() where T : PocoBase, new()
        {
            return new T();
        }

        /// <summary>Im Speicher ist jede Änderung sofort gehalten; es bleibt, den gebundenen Ansichten Bescheid zu geben.</summary>
        public void Save()
        {
            foreach (IEnumerable<PocoBase> repository in _repositories.Values)
            {
                foreach (var entity in repository)
                {
                    entity.OnSaved();
                }
            }
        }
    }

    /// <summary>Die Entitäten eines Typs; Add vergibt die nächste ID des Typs (Eigenschaft [Typname]ID) wie die Datenbank.</summary>
    public class EntityRepository<T> : IEntityRepository<T> where T : PocoBase
    {
        private readonly List<T> _entities = new List<T>();
        private readonly IUnitOfWork _unitOfWork;
        private readonly System.Reflection.PropertyInfo _idProperty = typeof(T).GetProperty(typeof(T).Name + "ID");
        private int _letzteId;

        public EntityRepository(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public void Add(T entity)
        {
            if (_entities.Contains(entity))
            {
                return;
            }
            if (_idProperty != null)
            {
                // wie eine Identitätsspalte: eine vergebene ID wird nicht wieder vergeben
                if ((int)_idProperty.GetValue(entity) == 0)
                {
                    _idProperty.SetValue(entity, ++_letzteId);
                }
                _letzteId = Math.Max(_letzteId, (int)_idProperty.GetValue(entity));
            }
            entity.UnitOfWork = _unitOfWork;
            _entities.Add(entity);
        }

        public void Delete(T entity)
        {
            if (_entities.Remove(entity))
            {
                entity.OnDeleted();
            }
        }

        public IEnumerable<T> GetAll()
        {
            return _entities.ToList();
        }

        public int Count()
        {
            return _entities.Count;
        }

        public T FirstOrDefault()
        {
            return _entities.FirstOrDefault();
        }

        public T FirstOrDefault(Func<T, bool> predicate)
        {
            return _entities.FirstOrDefault(predicate);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _entities.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
