// Stand-in for Zenject (dependency injection library; not served): [Inject] fields, MonoInstaller and
// prefab bindings shared per container.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
	[AttributeUsage(AttributeTargets.Field)]
	public class InjectAttribute : Attribute
	{
	}

	public class MonoInstaller<TDerived> : MonoBehaviour where TDerived : MonoInstaller<TDerived>
	{
		/// <summary>Setter: host only (Zenject's context hands the container over).</summary>
		public DiContainer Container { get; set; }

		public virtual void InstallBindings()
		{
		}
	}

	public class DiContainer
	{
		internal class Binding
		{
			internal Type contract;
			internal Type concrete;
			internal GameObject prefab;
		}

		private readonly List<Binding> bindings = new List<Binding>();
		private readonly Dictionary<GameObject, GameObject> instances = new Dictionary<GameObject, GameObject>();

		public class Binder<TContract>
		{
			private readonly Binding binding;

			internal Binder(Binding binding) => this.binding = binding;

			public Binder<TContract> To<TConcrete>() where TConcrete : TContract
			{
				binding.concrete = typeof(TConcrete);
				return this;
			}

			public Binder<TContract> FromPrefab(GameObject prefab)
			{
				binding.prefab = prefab;
				return this;
			}

			/// <summary>The only scope the stand-in knows: one instance of the prefab per container.</summary>
			public Binder<TContract> AsSingle() => this;
		}

		public Binder<TContract> Bind<TContract>()
		{
			Binding binding = new Binding { contract = typeof(TContract), concrete = typeof(TContract) };
			bindings.Add(binding);
			return new Binder<TContract>(binding);
		}

		/// <summary>host only: instantiates every bound prefab (once per container) and checks each binding resolves.</summary>
		public void ResolveAll()
		{
			foreach (Binding binding in bindings.ToArray())
			{
				Resolve(binding);
			}
		}

		/// <summary>host only: the bound type's shared instance.</summary>
		public T Resolve<T>() => (T)Resolve(typeof(T));

		private object Resolve(Type contract)
		{
			Binding binding = bindings.Find(b => b.contract == contract);
			if (binding == null)
			{
				throw new InvalidOperationException("Unable to resolve '" + contract.Name + "': no binding");
			}
			return Resolve(binding);
		}

		private object Resolve(Binding binding)
		{
			if (binding.prefab == null)
			{
				throw new InvalidOperationException("Binding of '" + binding.contract.Name + "' has no FromPrefab");
			}
			Component component = Instance(binding.prefab).GetComponent(binding.concrete);
			if (component == null)
			{
				throw new InvalidOperationException("Prefab '" + binding.prefab.name + "' has no component " + binding.concrete.Name);
			}
			return component;
		}

		/// <summary>
		/// The prefab's one instance: cloned under the inactive prefab root, injected, then moved to the
		/// scene root, where it wakes up, and kept across scene loads.
		/// </summary>
		private GameObject Instance(GameObject prefab)
		{
			if (!instances.TryGetValue(prefab, out GameObject instance))
			{
				instance = UnityEngine.Object.Instantiate(prefab, Host.PrefabRoot);
				instances[prefab] = instance;
				UnityEngine.Object.DontDestroyOnLoad(instance);
				InjectGameObject(instance);
				instance.transform.SetParent(null);
			}
			return instance;
		}

		/// <summary>host only: fills the [Inject] fields of obj, private and inherited ones too.</summary>
		public void Inject(object obj)
		{
			for (Type t = obj.GetType(); t != null; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(InjectAttribute), true))
					{
						f.SetValue(obj, Resolve(f.FieldType));
					}
				}
			}
		}

		/// <summary>host only: Inject on every MonoBehaviour of the hierarchy, inactive ones included.</summary>
		public void InjectGameObject(GameObject gameObject)
		{
			foreach (MonoBehaviour behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
			{
				Inject(behaviour);
			}
		}
	}
}
