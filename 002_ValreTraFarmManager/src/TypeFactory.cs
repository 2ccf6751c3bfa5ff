/*
 * Base for factories that build a type name from a parameter dictionary, load that type and get an
 * instance from the global container.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure;

namespace ValreTra.FarmManager
{
    public abstract class TypeFactory<T> where T :class
    {
        protected string namespaceBase;

        protected abstract string BuildTypeName(Dictionary<string, string> parameters);

        public TypeFactory(string namespaceBase)
        {
            if (string.IsNullOrEmpty(namespaceBase))
                throw new ArgumentNullException("namespaceBase");

            this.namespaceBase = namespaceBase;
        }

        public T Create(Dictionary<string, string> parameters)
        {
            // GetType throws when the name can't be resolved. A type not yet in the container is
            // registered as transient, so later calls each get a new instance.
            Type type = Type.GetType(BuildTypeName(parameters), true);

            var instance = Container.Current.TryResolve(type);
            if(instance != null)
                return instance as T;

            Container.Current.Register(type, Lifestyle.Transient);
            return Container.Current.Resolve(type) as T;
        }
    }
}
