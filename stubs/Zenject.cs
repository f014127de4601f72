// Stand-in for Zenject, the dependency injection container: a small working replacement with only
// the members the scripts and the host call. The scene context installs, binds the scene's
// ZenjectBindings and injects every MonoBehaviour of the scene before their Awake.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Method | AttributeTargets.Parameter)]
    public class InjectAttribute : Attribute
    {
        public object Id { get; set; }
    }

    public class DiContainer
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                             BindingFlags.DeclaredOnly;
        private readonly DiContainer _parent;
        private readonly Dictionary<(Type, object), Func<object>> _bindings = new Dictionary<(Type, object), Func<object>>();

        public DiContainer(DiContainer parent = null)
        {
            _parent = parent;
            BindInstance(this);
        }

        public void BindInstance<T>(T instance) => Bind(typeof(T), null, () => instance);

        public ConcreteBinder<T> Bind<T>() => new ConcreteBinder<T>(this);

        public FactoryBinder<T, TFactory> BindFactory<T, TFactory>() where T : Component
            where TFactory : PlaceholderFactory<T>, new() => new FactoryBinder<T, TFactory>(this);

        /// <summary>
        /// A second binding of the same type and id throws, as it would make injection ambiguous.
        /// </summary>
        internal void Bind(Type type, object id, Func<object> provider) => _bindings.Add((type, id), provider);

        public object Resolve(Type type, object id = null)
        {
            if (_bindings.TryGetValue((type, id), out var provider)) return provider();
            if (_parent != null) return _parent.Resolve(type, id);
            throw new InvalidOperationException($"Zenject: nothing is bound to {type.Name}" +
                                                (id == null ? "" : $" with Id '{id}'"));
        }

        /// <summary>
        /// Fills [Inject] fields and calls [Inject] methods, base class first, private ones too.
        /// </summary>
        public void Inject(object injectable)
        {
            var types = new List<Type>();
            for (var type = injectable.GetType(); type != null; type = type.BaseType) types.Insert(0, type);
            foreach (var type in types)
            {
                foreach (var field in type.GetFields(Members))
                {
                    var inject = field.GetCustomAttribute<InjectAttribute>();
                    if (inject != null) field.SetValue(injectable, Resolve(field.FieldType, inject.Id));
                }

                foreach (var method in type.GetMethods(Members).Where(x => x.IsDefined(typeof(InjectAttribute))))
                {
                    method.Invoke(injectable, method.GetParameters()
                        .Select(x => Resolve(x.ParameterType, x.GetCustomAttribute<InjectAttribute>()?.Id)).ToArray());
                }
            }
        }

        internal T InstantiatePrefabForComponent<T>(GameObject prefab) where T : Component
        {
            var instance = Object.Instantiate(prefab);
            var context = new DiContainer(this);
            foreach (var binding in instance.GetComponentsInChildren<ZenjectBinding>()) binding.BindTo(context);
            foreach (var behaviour in instance.GetComponentsInChildren<MonoBehaviour>()) context.Inject(behaviour);
            return instance.GetComponentsInChildren<T>().First();
        }
    }

    public class ConcreteBinder<T>
    {
        private readonly DiContainer _container;

        internal ConcreteBinder(DiContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// One instance, made with new and injected when first resolved.
        /// </summary>
        public void AsSingle()
        {
            object instance = null;
            _container.Bind(typeof(T), null, () =>
            {
                if (instance != null) return instance;
                instance = Activator.CreateInstance(typeof(T));
                _container.Inject(instance);
                return instance;
            });
        }
    }

    public class FactoryBinder<T, TFactory> where T : Component where TFactory : PlaceholderFactory<T>, new()
    {
        private readonly DiContainer _container;

        internal FactoryBinder(DiContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// Each Create instantiates the prefab, injects its components, with the instance's own
        /// ZenjectBindings bound for it alone, and returns its T.
        /// </summary>
        public void FromComponentInNewPrefab(GameObject prefab)
        {
            var factory = new TFactory { Creator = () => _container.InstantiatePrefabForComponent<T>(prefab) };
            _container.BindInstance(factory);
        }
    }

    public abstract class PlaceholderFactory<T>
    {
        internal Func<T> Creator;

        public T Create() => Creator();
    }

    public abstract class MonoInstaller : MonoBehaviour
    {
        [Inject] protected DiContainer Container;

        public abstract void InstallBindings();
    }

    public abstract class ScriptableObjectInstaller : ScriptableObject
    {
        [Inject] protected DiContainer Container;

        public abstract void InstallBindings();
    }

    public abstract class ScriptableObjectInstaller<TDerived> : ScriptableObjectInstaller
        where TDerived : ScriptableObjectInstaller<TDerived>
    {
    }

    /// <summary>
    /// Binds its components by their own type, under Identifier when one is set, in the container
    /// of its scene or, on a prefab, of that one instance.
    /// </summary>
    public class ZenjectBinding : MonoBehaviour
    {
        public Component[] Components = Array.Empty<Component>();
        public string Identifier;

        internal void BindTo(DiContainer container)
        {
            foreach (var component in Components)
            {
                container.Bind(component.GetType(), string.IsNullOrEmpty(Identifier) ? null : Identifier, () => component);
            }
        }
    }

    /// <summary>
    /// The scene's container: installs the scriptable object installers, then the mono installers
    /// (each injected first), binds the scene's ZenjectBindings and injects every MonoBehaviour.
    /// Its GameObject comes first in the scene, so this Awake runs before the others.
    /// </summary>
    public class SceneContext : MonoBehaviour
    {
        public List<ScriptableObjectInstaller> ScriptableObjectInstallers = new List<ScriptableObjectInstaller>();
        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        private void Awake()
        {
            var container = new DiContainer();
            foreach (var installer in ScriptableObjectInstallers)
            {
                container.Inject(installer);
                installer.InstallBindings();
            }

            foreach (var installer in Installers)
            {
                container.Inject(installer);
                installer.InstallBindings();
            }

            foreach (var binding in FindObjectsOfType<ZenjectBinding>()) binding.BindTo(container);
            foreach (var behaviour in FindObjectsOfType<MonoBehaviour>()) container.Inject(behaviour);
        }
    }
}
