/*
 * Turns a MusicXML articulation name into one or more font sprites and fixes the placement
 * direction for some marks. Create is the entry point: it checks the name against fixed sets, may
 * rewrite the caller's direction through the ref parameter, and builds views through the private
 * constructor. GetSprite looks each sprite up in the font's articulation table by name and
 * direction.
 */
using Component_MusicXml;
using Component_Vector;
using System.Collections.Generic;
using UnityEngine;
namespace Component_Gakufu
{
	public class ArticulationView: VectorSprite
	{
		/// <summary>
		/// These names are forced to direction 1, whatever direction comes in.
		/// </summary>
		private static readonly HashSet<string> AlwaysAbove = new HashSet<string> { "strong-accent", "open", "closed", "snap-pizzicato", "up-bow", "down-bow", "breath-mark", "caesura" };
		/// <summary>
		/// These names get MustBeOutside; the fermatas here are not in AlwaysAbove, so only their
		/// direction follows the voice rule below.
		/// </summary>
		private static readonly HashSet<string> AlwaysOutside = new HashSet<string>{"open", "closed", "snap-pizzicato", "up-bow", "down-bow", "fermata-normal", "fermata-angled", "fermata-square", "breath-mark", "caesura"};
		private static readonly HashSet<string> FermataNames = new HashSet<string> { "fermata-normal", "fermata-angled", "fermata-square" };
		private static readonly HashSet<string> ValidElementNames = new HashSet<string> { "accent", "detached-legato", "staccato", "tenuto", "staccatissimo", "spiccato", "strong-accent", "open", "closed", "snap-pizzicato", "up-bow", "down-bow", "fermata-normal", "fermata-angled", "fermata-square", "breath-mark", "caesura" };
		
		public readonly bool MustBeOutside;
		public readonly float Scale;
		
		/// <summary>
		/// MustBeOutside and Scale keep their default values with this constructor; only the
		/// private one sets them.
		/// </summary>
		public ArticulationView(MusicFont musicFont, string elementName, int direction, float scale, Vector2 anchor)
			: base(GetSprite(musicFont, elementName, direction), Vector2.zero, scale, anchor)
		{
			
		}

		private ArticulationView(MusicFont musicFont, string elementName, int direction, bool mustBeOutside, float scale = 1)
			: base(GetSprite(musicFont, elementName, direction), Vector2.zero, scale)
		{
			MustBeOutside = mustBeOutside;
			Scale = scale;
		}
		
		public static IList<ArticulationView> Create(MusicFont musicFont, string elementName, ref int direction, float scale, bool isSecondVoice)
		{
			// detached-legato becomes a staccato plus a tenuto, neither forced outside, and the
			// caller's direction is not changed.
			if (elementName == "detached-legato")
			{
				return new[]
				{
					new ArticulationView(musicFont, "staccato", direction, false, scale),
					new ArticulationView(musicFont, "tenuto", direction, false, scale),
				};
			}
			
			// Unknown names return null rather than an empty list, so callers have to check for
			// null.
			if (!ValidElementNames.Contains(elementName))
				return null;
			
			// Always above.
			if (AlwaysAbove.Contains(elementName))
			{
				direction = 1;
			}
			// Fermata rules.
			else if (FermataNames.Contains(elementName))
			{
				// First-voice fermatas get direction 1; second-voice fermatas flip the given
				// direction, so 1 becomes -1.
				if (!isSecondVoice)
					direction = 1;
				else
					direction *= -1;
			}
			// The rest are not overridden.
			
			bool mustBeOutside = AlwaysOutside.Contains(elementName);
			
			return new[] { new ArticulationView(musicFont, elementName, direction, mustBeOutside, scale) };
		}
		
		private static Sprite GetSprite(MusicFont musicFont, string elementName, int direction)
		{
			return musicFont.Articulations.GetSprite(elementName, direction);
		}
	}
}
