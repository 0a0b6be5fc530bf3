/*
 * Gathers the clefs, keys and times a measure states at tick 0, pairing each with the part index
 * it came from. Attributes at later ticks are ignored. With no tick-0 attributes the constructor
 * returns early, leaving Clefs, Keys and Times null and HasAnything false. Otherwise all three
 * lists exist, and HasAnything becomes true once any entry is added.
 */
#region Imported Namespaces

using System.Collections.Generic;
using Component_MusicXml;

#endregion

namespace Component_Gakufu
{
	public class MeasureHeaderData
	{
		public readonly List<KeyValuePair<int, Clef>> Clefs;
		public readonly bool HasAnything;
		public readonly List<KeyValuePair<int, Key>> Keys;
		public readonly MeasureData MeasureData;
		public readonly List<KeyValuePair<int, Time>> Times;


		public MeasureHeaderData(MeasureData measureData)
		{
			MeasureData = measureData;
			HasAnything = false;

			var headers = new List<KeyValuePair<int, Attributes>>();
			foreach (var element in measureData.Elements)
			{
				var attributes = element.Object as Attributes;
				if (attributes == null)
				{
					continue;
				}

				if (element.Tick != 0)
				{
					continue;
				}

				headers.Add(new KeyValuePair<int, Attributes>(element.Part, attributes));
			}

			if (headers.Count == 0)
			{
				return;
			}

			Clefs = new List<KeyValuePair<int, Clef>>();
			Keys = new List<KeyValuePair<int, Key>>();
			Times = new List<KeyValuePair<int, Time>>();

			foreach (var header in headers)
			{
				if (header.Value.Clefs != null)
				{
					foreach (var clef in header.Value.Clefs)
					{
						Clefs.Add(new KeyValuePair<int, Clef>(header.Key, clef));
						HasAnything = true;
					}
				}

				if (header.Value.Keys != null)
				{
					foreach (var key in header.Value.Keys)
					{
						Keys.Add(new KeyValuePair<int, Key>(header.Key, key));
						HasAnything = true;
					}
				}

				if (header.Value.Times != null)
				{
					foreach (var time in header.Value.Times)
					{
						Times.Add(new KeyValuePair<int, Time>(header.Key, time));
						HasAnything = true;
					}
				}
			}
		}

		/// <summary>
		/// Uses the first key collected, which comes from the lowest-indexed part, because Elements
		/// is filled part by part; GetName applies the transposition.
		/// </summary>
		public string GetMainKeySignatureName(int transpose)
		{
			return Keys.Count > 0 ? Keys[0].Value.GetName(transpose) : string.Empty;
		}
	}
}
