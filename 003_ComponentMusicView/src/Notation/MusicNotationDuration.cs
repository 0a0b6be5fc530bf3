/*
 * Describes a note or rest length as a base value on the scale 4, 2, 1, 0.5, 0.25, 0.125, with
 * dot, triplet and rest flags. The properties give the sounding length, flag count, nearest scale
 * index and notehead variant.
 */
using UnityEngine;

namespace Component_MusicView.Notation
{
	public class MusicNotationDuration
	{
		// this is also reused for rests
		public float BaseDuration;
		public bool IsDot;
		public bool IsRest;
		public bool IsTriplet;

		public int FlagCount => MusicNotationHelper.CalculateFlagCount(this.BaseDuration);

		/// <summary>
		/// A dotted 0.5 gives 0.75, and a triplet 0.5 gives about 0.333.
		/// </summary>
		public float FullDuration => this.BaseDuration * (this.IsDot ? 1.5f : 1f) * (this.IsTriplet ? 2 / 3f : 1f);

		public int FullNoteIndex => CalculateDurationIndex(this.BaseDuration);

		public int NoteHeadIndex
		{
			get
			{
				// 4 or more gives head 0, 2 up to 4 gives head 1, anything shorter gives head 2.
				if (this.BaseDuration >= 4)
				{
					return 0;
				}

				if (this.BaseDuration >= 2)
				{
					return 1;
				}

				return 2;
			}
		}

		private static float[] durationIndices = { 4, 2, 1, 0.5f, 0.25f, 0.125f };

		public void Assign(MusicNotationDuration duration)
		{
			this.BaseDuration = duration.BaseDuration;
			this.IsDot = duration.IsDot;
			this.IsRest = duration.IsRest;
			this.IsTriplet = duration.IsTriplet;
		}

		public MusicNotationDuration Clone()
		{
			return new MusicNotationDuration { BaseDuration = this.BaseDuration, IsRest = this.IsRest, IsDot = this.IsDot, IsTriplet = this.IsTriplet };
		}

		/// <summary>
		/// Returns the nearest scale entry, and the earlier entry on a tie: 0.3 gives index 4
		/// (0.25).
		/// </summary>
		private int CalculateDurationIndex(float duration)
		{
			int index = -1;
			float distance = float.PositiveInfinity;

			for (int i = 0; i < durationIndices.Length; i++)
			{
				float difference = Mathf.Abs(duration - durationIndices[i]);

				if (Mathf.Approximately(difference, 0))
				{
					return i;
				}

				if (difference < distance)
				{
					distance = difference;
					index = i;
				}
			}

			return index;
		}
	}
}
