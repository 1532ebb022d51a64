// Stand-in for the maker's EVVEREL patterns and serializers libraries (not available): multi-method dispatch and object cloning.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace EVVEREL.Patterns
{
	/// <summary>
	/// Calls the handler registered for the run-time type of the argument (its class, then its base classes).
	/// </summary>
	public class MethodsContainer
	{
		private Dictionary<Type, Action<object>> m_handlers = new Dictionary<Type, Action<object>>();

		public void Add<T>(Action<T> handler)
		{
			m_handlers[typeof(T)] = arg => handler((T)arg);
		}

		public bool Invoke(object arg)
		{
			if (arg == null)
				return false;
			for (Type type = arg.GetType(); type != null; type = type.BaseType)
			{
				if (m_handlers.TryGetValue(type, out Action<object> handler))
				{
					handler(arg);
					return true;
				}
			}
			return false;
		}
	}
}

namespace EVVEREL.Common
{
	public enum EnumEditSubjectPosition
	{
		Append,
		Prepend,
		Replace
	}
}

namespace C2.Serializers
{
	/// <summary>
	/// Deep copy through serialization.
	/// </summary>
	public static class CObjectCloner<T>
	{
		public static T Proceed(T source)
		{
			using (var stream = new MemoryStream())
			{
				var formatter = new BinaryFormatter();
				formatter.Serialize(stream, source);
				stream.Position = 0;
				return (T)formatter.Deserialize(stream);
			}
		}
	}
}
