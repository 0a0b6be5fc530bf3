/*
 * Declares two attribute types that each hold one string name, set by the constructor into a
 * readonly public field.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

using Assert = UnityEngine.Assertions.Assert;

namespace Component_MusicXml
{
	public class ModelFieldAttribute : Attribute
	{
		public readonly string Name;

		/// <summary>
		/// The name is stored as given, with no check for null or empty.
		/// </summary>
		public ModelFieldAttribute(string name)
		{
			Name = name;
		}
	}

	public class ModelTypeAttribute : Attribute
	{
		public readonly string Name;

		public ModelTypeAttribute(string name)
		{
			Name = name;
		}
	}
}
