/*
 * Keeps a static map from names to Neuron subclass types; adding a name again replaces its type.
 */
using System;
using System.Collections.Generic;

namespace DeepThought
{
	public class Neuron
	{
	}

	/// <summary>
	/// The neuron types by name.
	/// </summary>
	public static class NeuronFactoryStore
	{
		private static Dictionary<string, Type> _types = new Dictionary<string, Type>();

		public static void add<T>(string name) where T : Neuron
		{
			_types[name] = typeof(T);
		}
	}
}
